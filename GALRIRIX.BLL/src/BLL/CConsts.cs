/*
 * Shared enums and two interfaces for the business layer: date filter periods, report forms and
 * their line hierarchy, yes/no choices, analysis steps, money units, factor kinds, procedure types
 * and chart quadrant shapes. Most enum members carry a Russian display label in a Description
 * attribute. IDependence is the common shape of anything that yields a decimal value per period.
 */
using System;
using System.ComponentModel;

namespace GALRIRIX.BLL
{
    #region Enum
    /// <summary>
    /// Members take implicit values 0 to 5, so All is also the default value of a FilterPeriod
    /// field.
    /// </summary>
    public enum FilterPeriod
    {
        [Description("Любая дата")]
        All,
        [Description("За сегодня")]
        Today,
        [Description("За два дня")]
        TwoDays,
        [Description("За неделю")]
        Week,
        [Description("За месяц")]
        Month,
        [Description("За период")]
        Period,
    }

    /// <summary>
    /// Numbering starts at 1, so a default zero value matches no named member.
    /// </summary>
    public enum FRecoveryProcedure
    {
        ExternalControl = 1,
        FinancialRecovery = 2,
        YourVariant = 3
    }

    public enum FForm
    {
        [Description("Форма 1")]
        Form1 = 1,
        [Description("Форма 2")]
        Form2 = 2,
        [Description("Дополнительно")]
        Form3 = 3
    }

    /// <summary>
    /// Three members share the label "Баланс", so a Description text alone cannot be mapped back to
    /// one member.
    /// </summary>
    public enum FHierarchy
    {
        [Description("Актив")]
        Asset,
        [Description("Пассив")]
        Pass,
        [Description("Баланс")]
        Balance,
        [Description("I. Внеоборотные активы")]
        aSectionI,
        [Description("II. Оборотные активы")]
        aSectionII,
        [Description("Баланс")]
        balanceAI,
        [Description("III. Капитал и резервы")]
        pSectionI,
        [Description("IV. Долгосрочные обязательства")]
        pSectionII,
        [Description("V. Краткосрочные обязательства")]
        pSectionIII,
        [Description("Баланс")]
        balanceAII,
        [Description("Отчет о прибылях и убытках")]
        FinResults,
        [Description("I. Финансовые результаты")]
        fSectionI,
        [Description("Справочно")]
        fSectionII,
        [Description("Упрощенная форма")]
        fSectionU,
        [Description("Прочие показатели")]
        Addict,
        [Description("Для оценки финансово-хозяйственной деятельности Должника")]
        addctSetctionI

    }

    /// <summary>
    /// As with FRecoveryProcedure, zero is not a named member here.
    /// </summary>
    public enum FYesNo
    {
        Yes = 1,
        No = 2,
        YourVariant = 3
    }

    /// <summary>
    /// Цикл анализа показаталей
    /// </summary>
    public enum FinAnalysisSteps : byte
    {
        /// <summary>
        /// Квартал
        /// </summary>
        [Description("квартал")]
        Quarter = 3,
        /// <summary>
        /// Год
        /// </summary>
        [Description("год")]
        Year = 12,
        /// <summary>
        /// Периоды УСН (анализы, загруженные из программы-компаньона; FinAnalysisLoader)
        /// </summary>
        USN = 1
    }

    #endregion
    public interface ICustom
    {
        bool IsCustom
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Implementers expose a name, a decimal value for a given period, an optional tag and a
    /// FactorType.
    /// </summary>
    public interface IDependence
    {
        string Name { get; }
        decimal GetValue(CPeriod period);
        /// <summary>
        /// Дополнительная информация, например показатель из формы
        /// </summary>
        object Tag { get; }
        /// <summary>
        /// FactorType classifies the value as money, percent, plain number, circulation or days.
        /// </summary>
        FactorType FactorType { get; }
    }

    /// <summary>
    /// RUR_1K is value 0, so thousands of rubles is the default unit.
    /// </summary>
    public enum FactorUnits : byte
    {
        [Description("тысячи рублей")]
        RUR_1K,
        [Description("рубли")]
        RUR
    }

    public enum FactorType
    {
        Money,
        Percent,
        Number,
        Circulation,
        Days
    }

    public enum ProcedureType : byte
    {
        [Description("наблюдение")]
        N,
        [Description("конкурсное производство")]
        KP
    }

    /// <summary>
    /// The quadrant members take implicit values 0 to 10 in the order listed.
    /// </summary>
    [Serializable]
    public enum ФормаГрафика
    {
        FMin_SMin,
        FMore_SMin,
        FMin_SGood,
        FGood_SGood,
        FMore_SGood,
        FMin_SMax,
        FMax_SMax,
        // для двойного графика квадранты для оптимистов и пессимистов
        FMin_SMin2,
        FMore_SMin2,
        FMin_SMax2,
        FMax_SMax2,

        /// <summary>
        /// None sits at -1, outside the 0 to 10 range of the real quadrants, and carries XmlIgnore.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        None = -1
    }
}
