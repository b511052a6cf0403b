/*
 * Turns a bank statement file into JSON deals grouped by counterparty. GetJsonDealsFromFile reads
 * the file as code page 1251, parses it into OperationModel items with CParsingBankStatement,
 * passes them to PrepaerModels and serializes the result. PrepaerModels makes one Сделки per
 * counterparty INN, with one Исполнение per operation, and enriches each new counterparty from
 * BankStatementService. It then sets the contract sum to the absolute net of incoming minus
 * outgoing amounts and clears per-operation fields. Progress, completion and failure are reported
 * through the three events, so subscribers must be attached before the call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using Interop.Services.Deals.Models;
using log4net;
using GALRIRIX.ZALTARIX.UI.DealsImport.DealEventArgs;
using GALRIRIX.ZALTARIX.UI.DealsImport.Interfaces;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Domain.Structures;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement.model
{
    /// <summary>
    /// Импорт банковской выписки
    /// </summary>
    public class ImportBankStatementModel:IImportModel
    {
        #region Private

        private readonly BankStatementService _bankStatementService;
        /// <summary>
        /// OperationType is compared with these two values. Any other type leaves the counterparty
        /// name, INN and date unset, and the operation is still processed.
        /// </summary>
        private const string INCOMING_TYPE = "Доход";
        private const string OUTCOMING_TYPE = "Расход";
        /// <summary>
        /// Ссылка на пробили
        /// </summary>
        private readonly string ProbiliUrl = Settings.Instance.ProbiliUrl;

        #endregion

        public event DealHasReadedEventHandler DealHasReaded;
        public event DealsReadingHasCompleteEventHandler DealsHasReadedSuccuefull;
        public event DealsReadingHasErrorEventHandler DealHasError;

        public ILog _log = LogManager.GetLogger(typeof(ImportBankStatementModel));

        #region Constuctor

        public ImportBankStatementModel()
        {
            _bankStatementService = new BankStatementService();
        }

        #endregion

        #region Public

        public string GetJsonDealsFromFile(string pathToFile)
        {
            string textFile = File.ReadAllText(pathToFile,Encoding.GetEncoding(1251));

            CParsingBankStatement parsingBankStatement = new CParsingBankStatement(textFile);

            List<OperationModel> bankStatements = parsingBankStatement.Parse();

            List<Сделки> createDealsModels = PrepaerModels(bankStatements);

            // MaxJsonLength is raised to int.MaxValue so a large statement does not exceed the
            // serializer's default output limit.
            var jsonSerializer = new JavaScriptSerializer
            {
                MaxJsonLength = int.MaxValue
            };

            return jsonSerializer.Serialize(createDealsModels);
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Подготовка моделей для создания сделок на основе выписки из банка
        /// </summary>
        /// <param name="bankDeals"></param>
        /// <returns></returns>
        private List<Сделки> PrepaerModels(List<OperationModel> bankDeals)
        {
            List<Сделки> createDealModels = new List<Сделки>(); //Список для создания сделок
            try
            {
                // Counts distinct counterparties from 1 and is sent with each DealHasReaded event.
                int currentDealIndex = 1;
                foreach(var operation in bankDeals)
                {
                    // Each operation first becomes a full deal. If its counterparty is already
                    // known, only an execution is kept and this deal object is dropped.
                    var deal = new Сделки {Контрагент = new Контрагент(), Договор = new Договор(), Исполнение = new List<Исполнение>()};
                    if (operation.OperationType == INCOMING_TYPE)
                    {
                        deal.Контрагент.Наименование = operation.Payer.PersonName; //наименование контрагента	
                        deal.Контрагент.Инн = operation.Payer.INN; //инн контрагента	
                        deal.Договор.Дата = operation.ReceiptDate; //дата исполнения
                        deal.Приходящие = true;
                    }
                    else if (operation.OperationType == OUTCOMING_TYPE)
                    {
                        deal.Контрагент.Наименование = operation.Recipient.PersonName; //наименование контрагента	
                        deal.Контрагент.Инн = operation.Recipient.INN; //инн контрагента	
                        deal.Договор.Дата = operation.WriteOffDate; //дата исполнения
                        deal.Приходящие = false;
                    }
                    // These values seed a new deal and are copied into the execution built below
                    // in either branch.
                    deal.Договор.Номер = operation.Number;
                    deal.Договор.Название = operation.DocumentSection;
                    deal.Договор.Сумма = operation.Sum;
                    deal.КраткийКоммент = operation.PaymentPurpose;

                    // Matching is by exact INN string only. An operation joins the first deal seen
                    // for that INN and keeps that deal's name and direction. Two operations whose
                    // INN is null also match each other.
                    Сделки existsDeal = createDealModels.FirstOrDefault(x => x.Контрагент.Инн == deal.Контрагент.Инн); //Ищем сделку с таким же контрагентом
                    if (existsDeal != null)
                    {
                        // An execution for a repeat counterparty carries that operation's own
                        // number, date, purpose, direction and amount.
                        Исполнение execution = new Исполнение
                        {
                            Номер = deal.Договор.Номер,
                            Дата = deal.Договор.Дата,
                            Назначение = deal.КраткийКоммент,
                            Приходящие = deal.Приходящие,
                            Сумма = deal.Договор.Сумма,
                            Тип = "Денежные средства",
                            Дополнительные_поля = new Дополнительные_поля
                            {
                                Платежный_документ_название  = operation.DocumentSection, //название документа
                                Платежный_документ_номер = operation.Number //номер документа из документа
                            }
                        }; //Добавленяем исполнение

                        existsDeal.Исполнение.Add(execution);
                    }
                    else
                    {
                        // The lookup runs once per counterparty, before its first execution is
                        // added. Later operations for the same INN do not query again.
                        deal = FillContragentFromProbili(deal); //Получаем контрагента с пробили
                        Исполнение execution = new Исполнение
                        {
                            Номер = deal.Договор.Номер,
                            Дата = deal.Договор.Дата,
                            Назначение = deal.КраткийКоммент,
                            Приходящие = deal.Приходящие,
                            Сумма = deal.Договор.Сумма,
                            Тип = "Денежные средства",
                            Дополнительные_поля = new Дополнительные_поля
                            {
                                Платежный_документ_название = operation.DocumentSection, //название документа
                                Платежный_документ_номер = operation.Number //номер документа из документа
                            }
                        }; //Добавленяем исполнение
                        deal.Исполнение.Add(execution);
                        createDealModels.Add(deal);
                        // Raised only for new counterparties. The amount reported is the first
                        // operation's sum, taken before the net is computed below.
                        DealHasReaded?.Invoke(this,
                                             new DealReadedEventsArgs(currentDealIndex, deal.Контрагент.Наименование,
                                                                 deal.Контрагент.Инн, deal.Договор.Сумма,
                                                                 deal.Договор.Предмет, true));
                        currentDealIndex++;
                    }
                }

                foreach (var dealModel in createDealModels)
                {
                    // Every deal added above has at least one execution, so this check holds for
                    // each of them. Example: incoming 1000.00 and outgoing 250.50 give 1000 -
                    // 250.5 = 749.5, written as 749.50. Outgoing 300 alone gives -300, written as
                    // 300.00, so the sign is not kept in the sum.
                    if (dealModel.Исполнение.Count > 0)
                    {
                        double sumForDeal = 0; //Подсчет суммы по исполнениям
                        foreach (Исполнение execution in dealModel.Исполнение)
                        {
                            if (execution.Приходящие)
                            {
                                sumForDeal += ConvertSumFromStringToDouble(execution.Сумма);
                            }
                            else
                            {
                                sumForDeal -= ConvertSumFromStringToDouble(execution.Сумма);
                            }
                        }
                        // Invariant culture with the 0.00 format gives a dot separator and two
                        // decimals, the same form that ConvertSumFromStringToDouble reads.
                        dealModel.Договор.Сумма = Math.Abs(sumForDeal).ToString("0.00",
                                                                               CultureInfo.InvariantCulture); //Заполняем сумму в договоре
                        // ЯвляетсяБанком is set only by the counterparty lookup. Bank
                        // counterparties keep the default supplier and consumer flags.
                        if (!dealModel.Контрагент.ЯвляетсяБанком)
                        {
                            dealModel.Контрагент.Поставщик = _bankStatementService.ContragentIsProvider(dealModel.Исполнение);
                            dealModel.Контрагент.Потребитель = _bankStatementService.ContragentIsConsumer(dealModel.Исполнение);
                        }
                    }
                }

                // These fields held the first operation's own values, which are already copied
                // into its execution. The deal keeps its counterparty, net sum, direction and
                // executions.
                foreach (var dealModel in createDealModels)
                {
                    dealModel.Договор.Дата = string.Empty;
                    dealModel.КраткийКоммент = string.Empty;
                    dealModel.Договор.Номер = string.Empty;
                    dealModel.Договор.Название = string.Empty;
                }
                // Raised only after all three passes finish. It carries the same list that is
                // returned.
                DealsHasReadedSuccuefull?.Invoke(this,
                                                new DealsReadingHasCompleteEventsArgs(createDealModels));
                _log.Info("Процесс чтения выписки завершен");
            }
            catch(Exception e)
            {
                // Any exception raises DealHasError with its message instead of completion. The
                // list built up to that point is still returned and serialized.
                DealHasError?.Invoke(this, new DealsReadingErrorEventsArgs(e.Message));
            }
            return createDealModels;
        }

        /// <summary>
        /// Перевод значения с разделителей точек
        /// </summary>
        /// <param name="sum"></param>
        /// <returns></returns>
        private double ConvertSumFromStringToDouble(string sum)
        {
            // Parses with the invariant culture, so the dot is the decimal separator: "1234.56"
            // gives 1234.56. A value that is not a number throws, and the catch in PrepaerModels
            // handles it.
            return Convert.ToDouble(sum, CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Fills the counterparty from the service's response for its INN and returns the same deal
        /// object it was given.
        /// </summary>
        private Сделки FillContragentFromProbili(Сделки сделка)
        {
            try
            {
                CompanyRequestParams companyRequestParams = _bankStatementService.GetContragentInfo(сделка.Контрагент.Инн);

                // Both a true status and at least one found item are required before items[0] is read.
                // Otherwise the deal is returned unchanged.
                if(companyRequestParams.status && companyRequestParams.data.items?.Count > 0)
                {
                    item item = companyRequestParams.data.items[0];
                    // The short title is preferred. The full title is used when the short one is
                    // null or empty.
                    сделка.Контрагент.Наименование = !string.IsNullOrEmpty(item.stitle)?item.stitle:item.title;
                    сделка.Контрагент.ОГРН = item.ogrn;
                    сделка.Контрагент.Адрес = item.addressf;
                    // The service decides the bank flag from item.okved.
                    сделка.Контрагент.ЯвляетсяБанком = _bankStatementService.ContragentIsBank(item.okved);
                }
                return сделка;

            }
            catch(Exception ex)
            {
                // A failed lookup is only logged. The deal keeps the statement's own name and INN,
                // and the import goes on.
                _log.ErrorFormat("Ошибка получения дополнительной информации по контрагенту: {0}", ex.Message);
                return сделка;
            }


        }

        #endregion
    }
}
