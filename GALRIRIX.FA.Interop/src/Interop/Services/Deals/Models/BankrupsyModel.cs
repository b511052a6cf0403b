/*
 * Defines the data classes whose property names are the keys of the bankruptcy report JSON that
 * BankrupsyJsonFabric serializes with JavaScriptSerializer and stores on the analysis.
 * BankrupsyModel is the root and the other classes are its parts. Deals nest a counterparty, a
 * contract, execution entries and attached documents. Renaming a property changes the key written,
 * and JSON stored under the old key would no longer fill it. Dates and amounts are kept as
 * preformatted text, while ratios and the debt sum are decimals.
 */
using System.Collections.Generic;

namespace Interop.Services.Deals.Models
{
    /// <summary>
    /// Implements INotifyPropertyChanged, but its auto-properties do not call OnPropertyChanged, so
    /// setting them raises no event here.
    /// </summary>
    public class BankrupsyModel : System.ComponentModel.INotifyPropertyChanged
    {
        public bool highlightReplacement { get; set; }

        public АУ АУ { get; set; }
        public Суд Суд { get; set; }
        public СРО СРО { get; set; }
        public CоставлениеЗаключения CоставлениеЗаключения { get; set; }
        public ДелоОБанкротстве ДелоОБанкротстве { get; set; }
        public Должник Должник { get; set; }
        /// <summary>
        /// One entry per analysis period, filled by FillSinglePeriodData.
        /// </summary>
        public List<ЕдиничныйПериод> ЕдиничныйПериод { get; set; }
        /// <summary>
        /// Null in a model fresh from FillModel; ImportDeals creates the list before appending.
        /// </summary>
        public List<Сделки> Сделки { get; set; }

        public ПериодИсследования ПериодИсследования { get; set; }

        public string РазмерЕдиничногоПериода { get; set; }
        public string ДатаРедактированияСделок { get; set; }
        public string ДатаПолученияАналитики { get; set; }
        /// <summary>
        /// Key -1 until a stored conclusion is copied in; TransformModel keeps both conclusions and
        /// Сделки from the stored JSON.
        /// </summary>
        public ПризнакиПред ПризнакиПред { get; set; }
        public ПризнакиФикт ПризнакиФикт { get; set; }
        /// <summary>
        /// Sum over all periods of factor code 1700, set by FillDebtorDebt.
        /// </summary>
        public decimal Задолженность { get; set; }
        /// <summary>
        /// Text of the analysis's FactorUnit.
        /// </summary>
        public string Unit { get; set; }


        #region member

        /// <summary>
        /// Sends notification to the user interface that one object changed.
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(
                    this,
                    new System.ComponentModel.PropertyChangedEventArgs(propertyName)
                    );
        }

        /// <summary>
        /// evt notification to UI
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler
            PropertyChanged;
        #endregion
    }

    /// <summary>
    /// Manager data; the approval date is text, empty when not set.
    /// </summary>
    public class АУ
    {
        public string Имя { get; set; }
        public string НомерОпределения { get; set; }
        public string ДатаУтверждения { get; set; }
    }

    public class СРО
    {
        public string Наименование { get; set; }
        public string Адрес { get; set; }
    }

    public class Суд
    {
        public string Наименование { get; set; }
        public string Адрес { get; set; }
    }

    public class CоставлениеЗаключения
    {
        public string Место { get; set; }
        public string Дата { get; set; }
    }

    public class ДелоОБанкротстве
    {
        public string ДатаВынесРешения { get; set; }
        public string Номер { get; set; }
    }

    public class Должник
    {
        public string Наименование { get; set; }
        public string Адрес { get; set; }
        public string ИНН { get; set; }
        public string ОКПО { get; set; }
    }
    public class ПериодИсследования
    {
        public string Начало { get; set; }
        public string Конец { get; set; }
    }
    public class ЕдиничныйПериод
    {
        public string ОтчетнаяДата { get; set; }
        public decimal КАБЛ { get; set; }
        public decimal КТЛ { get; set; }
        public decimal ПОД { get; set; }
        public decimal СПТО { get; set; }
    }

    /// <summary>
    /// On save, a deal is kept only if Контрагент.Наименование and Договор.Сумма are both
    /// non-empty. A missing Контрагент or Договор makes the filter fail, and then all deals are
    /// kept.
    /// </summary>
    public class Сделки
    {
        public Контрагент Контрагент { get; set; }
        public Договор Договор { get; set; }
        public string КраткийКоммент { get; set; }
        public List<ПрилагаемыеДокументы> ПрилагаемыеДокументы { get; set; }
        public bool Подозрительная { get; set; }
        public string ПодробныйАнализ { get; set; }
        public List<Исполнение> Исполнение { get; set; }
        public bool Приходящие { get; set; }
    }

    public class Контрагент
    {
        public string Наименование { get; set; }
        public string Адрес { get; set; }
        public string Инн { get; set; }
        public string ОГРН { get; set; }
        public bool Поставщик { get; set; }
        public bool Потребитель { get; set; }
        public bool ЯвляетсяБанком { get; set; }
        public АнализКонтрагента Анализ { get; set; }

    }
    public class АнализКонтрагента
    {
        public int КоличествоДоговоров { get; set; }
        public int КоличествоПодозрительныхДоговоров { get; set; }
        public string ОКВЭД { get; set; }
        public string РасшифровкаОКВЭД { get; set; }
        public bool Аффилированный { get; set; }
        public bool Недобросовестный { get; set; }
        public string АналитическоеРезюме { get; set; }
    }
    public class АнализКонтрагентовРезультат
    {
        public List<Сделки> Сделки { get; set; }
        public int КоличествоСделок { get; set; }
        public int КоличествоКонтрагентов { get; set; }
    }
    public class Договор
    {
        public string Номер { get; set; }
        public string Название { get; set; }
        public string Дата { get; set; }
        /// <summary>
        /// Text, not a number; the empty check in DeleteEmptyDeals is the only test applied to it
        /// in these files.
        /// </summary>
        public string Сумма { get; set; }
        public string Предмет { get; set; }
    }

    /// <summary>
    /// Entries listed under a deal's Исполнение; date and sum are text, as in Договор.
    /// </summary>
    public class Исполнение
    {
        public string Дата { get; set; }
        public string Сумма { get; set; }
        public string Тип { get; set; }
        public bool Приходящие { get; set; }
        public string Назначение { get; set; }
        public string Номер { get; set; }
        public Дополнительные_поля Дополнительные_поля { get; set; }
    }

    /// <summary>
    /// The underscored names are the JSON keys as written.
    /// </summary>
    public class Дополнительные_поля
    {
        public string Платежный_документ_название { get; set; }
        public string Платежный_документ_номер { get; set; }
        public string Вид_имущества { get; set; }
        public string Наименование { get; set; }
        public string Площадь { get; set; }
        public string Адрес { get; set; }
        public string Кадастровый_номер { get; set; }
        public string Год_выпуска { get; set; }
        public string VIN { get; set; }
        public string Эмитент { get; set; }
        public string Количество { get; set; }
        public string Краткое_наименование { get; set; }
    }
    public class ПрилагаемыеДокументы
    {
        public string ОписаниеДокумента { get; set; }
        public string ПутьДоДокумента { get; set; }
    }
    /// <summary>
    /// Key -1 marks the default conclusion from FillPredConclusions; val holds its text.
    /// </summary>
    public class ПризнакиПред
    {
        public int key { get; set; }
        public string val { get; set; }
    }
    /// <summary>
    /// Same shape as ПризнакиПред, filled with defaults by FillFictConclusions.
    /// </summary>
    public class ПризнакиФикт
    {
        public int key { get; set; }
        public string val { get; set; }
    }     
}
