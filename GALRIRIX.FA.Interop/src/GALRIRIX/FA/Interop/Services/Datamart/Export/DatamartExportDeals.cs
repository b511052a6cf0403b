/*
 * Prepares the deals of the current analysis for the Datamart and uploads them. Deals are read
 * from the analysis JSON on every call and can be filtered to the suspect ones. They are mapped
 * onto the XML model and serialized into a UTF-8 document together with the debtor block. The
 * upload goes out under a manager INN, which callers can pick from GetManagers. Access checks and
 * the current e-mail are delegated to a DatamartImportKM built over the same client and
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;
using DatamartClient.Models;
using log4net;
using GALRIRIX.FA.Interop.Services.Datamart.Import;
using GALRIRIX.FA.Interop.Services.Datamart.Interfaces;
using GALRIRIX.FA.Interop.Services.Deals.Helpers;
using Interop.Services.Deals.Models;
using Xml = GALRIRIX.FA.Interop.Services.Datamart.Model;

namespace GALRIRIX.FA.Interop.Services.Datamart.Export
{
    /// <summary>
    /// Экспорт сделок анализа на Витрину данных: выбор сделок (все или подозрительные), управляющие
    /// должника на Витрине и отправка сделок XML-документом Оперативно_рабочая_информация_о_сделках.
    /// Запросы к Витрине идут после входа (IsHasAccessDatamart).
    /// </summary>
    public class DatamartExportDeals
    {
        private readonly DatamartClient.Interfaces.IDatamartClient _datamartClient;
        private readonly IDatamartRepository _datamartRepository;
        private static readonly ILog _log = LogManager.GetLogger(typeof(DatamartExportDeals));
        // вход на Витрину - тот же, что при импорте конкурсной массы
        private readonly DatamartImportKM _access;

        public DatamartExportDeals(DatamartClient.Interfaces.IDatamartClient datamartClient, IDatamartRepository datamartRepository)
        {
            _datamartClient = datamartClient;
            _datamartRepository = datamartRepository;
            _access = new DatamartImportKM(datamartClient, datamartRepository);
        }

        /// <summary>
        /// GetManagers and ExportDeals check this first; without access they return an empty list
        /// and false.
        /// </summary>
        public bool IsHasAccessDatamart
        {
            get { return _access.IsHasAccessDatamart; }
        }

        public string GetCurrentEmail()
        {
            return _access.CurrentEmail;
        }

        public string GetCurrentDebtorShortName()
        {
            // Empty string when no debtor is selected.
            return _datamartRepository.CurrentDebtor != null ? _datamartRepository.CurrentDebtor.Name : string.Empty;
        }

        /// <summary>
        /// Управляющие, у которых на Витрине есть процедура текущего должника
        /// </summary>
        public List<DatamartManager> GetManagers()
        {
            // Without access or a current debtor the Datamart is not queried and the list is
            // empty.
            if (!IsHasAccessDatamart || _datamartRepository.CurrentDebtor == null) return new List<DatamartManager>();
            return _datamartClient.GetManagersInnForDebtor(_datamartRepository.CurrentDebtor.INN);
        }

        /// <summary>
        /// Сделки, сохраненные в анализе (BankrupsyJson)
        /// </summary>
        public List<Сделки> GetAllDeals()
        {
            try
            {
                // The null-conditional passes null when CurrentFinAnalysis is null.
                var dealsJson = BankrupsyJsonFabric.GetDealsJsonFromBankrupsyJson(_datamartRepository.CurrentFinAnalysis?.BankrupsyJson);
                if (string.IsNullOrEmpty(dealsJson)) return new List<Сделки>();
                return new JavaScriptSerializer().SetMaxJsonLengthAsMaxValue().Deserialize<List<Сделки>>(dealsJson) ?? new List<Сделки>();
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as an empty list, the same result as an
                // analysis without deals.
                _log.ErrorFormat("Витрина данных: ошибка чтения сделок анализа, {0}", e.Message);
                return new List<Сделки>();
            }
        }

        public List<Сделки> GetSuspectDeals()
        {
            // Re-reads and re-parses the analysis JSON on each call and keeps only deals flagged
            // Подозрительная.
            return GetAllDeals().Where(d => d.Подозрительная).ToList();
        }

        /// <summary>
        /// Отправляет сделки должника на Витрину от имени управляющего; false - нет доступа или Витрина не приняла
        /// </summary>
        public bool ExportDeals(List<Сделки> deals, string managerInn)
        {
            try
            {
                // The access check sits inside the try, so a missing current debtor, which throws
                // when its INN is read, also ends as false after logging.
                if (!IsHasAccessDatamart) return false;
                return _datamartClient.UploadDeals(_datamartRepository.CurrentDebtor.INN, managerInn, GetDealsXml(deals));
            }
            catch (Exception e)
            {
                _log.ErrorFormat("Витрина данных: ошибка экспорта сделок, {0}", e.Message);
                _log.Error(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// XML сделок должника для Витрины
        /// </summary>
        public string GetDealsXml(List<Сделки> deals)
        {
            // CurrentDebtor must be set; this method has no handler, so callers other than
            // ExportDeals receive the exception.
            var debtor = _datamartRepository.CurrentDebtor;
            var document = new Xml.Оперативно_рабочая_информация_о_сделках
            {
                Должник = new Xml.Должник { Наименование = debtor.Name, ИНН = debtor.INN, Адрес = debtor.FmtRegAddress, ОГРН = debtor.OGRN },
                Сделки = deals.Select(ToXml).ToList()
            };
            // deals.xml уходит на Витрину в кодировке UTF-8 (DMClient.UploadDeals), она и объявляется
            using (var stream = new MemoryStream())
            {
                // UTF8Encoding(false) writes no byte order mark, so the decoded string has no
                // leading BOM character.
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    new XmlSerializer(typeof(Xml.Оперативно_рабочая_информация_о_сделках)).Serialize(writer, document);
                }
                // The stream is read only after the writer is disposed, which ensures everything
                // buffered has been flushed into it.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static Xml.Сделка ToXml(Сделки deal)
        {
            // A missing party or contract is replaced by an empty one, and a missing execution
            // list by an empty list, so their fields go out as null instead of throwing.
            var party = deal.Контрагент ?? new Контрагент();
            var contract = deal.Договор ?? new Договор();
            return new Xml.Сделка
            {
                Контрагент = new Xml.Контрагент
                {
                    Наименование = party.Наименование, Адрес = party.Адрес, ИНН = party.Инн, ОГРН = party.ОГРН,
                    Поставщик = party.Поставщик, Потребитель = party.Потребитель
                },
                Договор = new Xml.Договор
                {
                    Номер = contract.Номер, Название = contract.Название, Дата = contract.Дата, Сумма = ToDouble(contract.Сумма), Предмет = contract.Предмет
                },
                Краткий_комментарий = deal.КраткийКоммент,
                Подробный_анализ = deal.ПодробныйАнализ,
                Подозрительная = deal.Подозрительная,
                Исполнения = (deal.Исполнение ?? new List<Исполнение>()).Select(ToXml).ToList()
            };
        }

        /// <summary>
        /// Дополнительные поля исполнения идут в блок его типа (Тип_исполнения)
        /// </summary>
        private static Xml.Исполнение ToXml(Исполнение execution)
        {
            // Missing additional fields are replaced by an empty set, so the type blocks below
            // read nulls.
            var fields = execution.Дополнительные_поля ?? new Дополнительные_поля();
            var result = new Xml.Исполнение
            {
                Дата = execution.Дата,
                Сумма = ToDouble(execution.Сумма),
                Тип = execution.Тип,
                // Приходящие - исполнение получено должником
                Передано = execution.Приходящие ? "Должнику" : "Контрагенту",
                Краткое_наименование = fields.Краткое_наименование,
                Назначение = execution.Назначение
            };
            // The confirming document block is added only when its name or number is non-empty.
            if (!string.IsNullOrEmpty(fields.Платежный_документ_название) || !string.IsNullOrEmpty(fields.Платежный_документ_номер))
                result.Подтверждающий_документ = new Xml.Подтверждающий_документ { Название = fields.Платежный_документ_название, Номер = fields.Платежный_документ_номер };
            // Only these three types get a type-specific block; any other type carries just the
            // common fields.
            switch (execution.Тип)
            {
                case Xml.Тип_исполнения.ЦЕННЫЕ_БУМАГИ:
                    result.Ценные_бумаги = new Xml.Ценные_бумаги { Вид = fields.Вид_имущества, Эмитент = fields.Эмитент, Количество = ToDouble(fields.Количество) };
                    break;
                case Xml.Тип_исполнения.НЕДВИЖИМОЕ_ИМУЩЕСТВО:
                    result.Недвижимое_имущество = new Xml.Недвижимое_имущество
                    {
                        Вид = fields.Вид_имущества, Наименование = fields.Наименование, Площадь = ToDouble(fields.Площадь),
                        Адрес = fields.Адрес, Кадастровый_номер = fields.Кадастровый_номер
                    };
                    break;
                case Xml.Тип_исполнения.ТРАНСПОРТНЫЕ_СРЕДСТВА:
                    result.Транспортные_средства = new Xml.Транспортные_средства { Вид = fields.Вид_имущества, Наименование = fields.Наименование, Год_выпуска = fields.Год_выпуска, VIN = fields.VIN };
                    break;
            }
            return result;
        }

        /// <summary>
        /// Суммы на странице вводятся текстом: "1 000,50" или "1000.50"; нечисло - 0
        /// </summary>
        private static double ToDouble(string value)
        {
            double result;
            // Removes ordinary and non-breaking spaces, turns commas into dots and parses with the
            // invariant culture. So "1 000,50" becomes "1000.50", which parses to 1000.5, while
            // null becomes "" and gives 0, and "abc" also gives 0. NumberStyles.Float also accepts
            // an exponent such as "1e3".
            var text = (value ?? string.Empty).Replace(" ", string.Empty).Replace("\u00A0", string.Empty).Replace(',', '.');
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }
    }
}
