/*
 * Defines the classes that XmlSerializer maps to and from the XML document rooted at
 * Оперативно_рабочая_информация_о_сделках in namespace "myNamespace". The root holds one Должник
 * and a list of Сделка, each with a Контрагент, a Договор, two text fields, a Подозрительная flag
 * and a list of Исполнение. An Исполнение can carry up to four optional detail blocks, and any
 * that are null are left out of the XML. Тип_исполнения gathers named string constants.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALRIRIX.FA.Interop.Services.Datamart.Model
{
    [Serializable]
    [XmlRoot("Оперативно_рабочая_информация_о_сделках", Namespace = "myNamespace")]
    public class Оперативно_рабочая_информация_о_сделках
    {
        public Должник Должник { get; set; }

        /// <summary>
        /// A List is written as a Сделки element with one Сделка child per entry, and Исполнения
        /// follows the same pattern.
        /// </summary>
        public List<Сделка> Сделки { get; set; }
    }

    public class Должник
    {
        public string Наименование { get; set; }
        public string ИНН { get; set; }
        public string Адрес { get; set; }
        public string ОГРН { get; set; }
    }

    public class Сделка
    {
        public Контрагент Контрагент { get; set; }
        public Договор Договор { get; set; }
        public string Краткий_комментарий { get; set; }
        public string Подробный_анализ { get; set; }
        public bool Подозрительная { get; set; }
        public List<Исполнение> Исполнения { get; set; }
    }

    public class Контрагент
    {
        public string Наименование { get; set; }
        public string Адрес { get; set; }
        public string ИНН { get; set; }
        public string ОГРН { get; set; }
        /// <summary>
        /// Поставщик and Потребитель are independent flags, so a counterparty can be both or
        /// neither.
        /// </summary>
        public bool Поставщик { get; set; }
        public bool Потребитель { get; set; }
    }

    public class Договор
    {
        public string Номер { get; set; }
        public string Название { get; set; }
        /// <summary>
        /// Дата is kept as an unparsed string, while Сумма is a double.
        /// </summary>
        public string Дата { get; set; }
        public double Сумма { get; set; }
        public string Предмет { get; set; }
    }

    public class Исполнение
    {
        public string Дата { get; set; }
        public double Сумма { get; set; }
        /// <summary>
        /// Тип is a plain string, so nothing in this model restricts it to the values in
        /// Тип_исполнения.
        /// </summary>
        public string Тип { get; set; }
        public string Передано { get; set; }
        public string Краткое_наименование { get; set; }
        public string Назначение { get; set; }
        /// <summary>
        /// IsNullable = false makes XmlSerializer omit the element when the value is null instead
        /// of writing an xsi:nil element. The same holds for the three blocks below.
        /// </summary>
        [XmlElement(IsNullable = false)]
        public Подтверждающий_документ Подтверждающий_документ { get; set; }
        [XmlElement(IsNullable = false)]
        public Ценные_бумаги Ценные_бумаги { get; set; }
        [XmlElement(IsNullable = false)]
        public Недвижимое_имущество Недвижимое_имущество { get; set; }
        [XmlElement(IsNullable = false)]
        public Транспортные_средства Транспортные_средства { get; set; }
    }

    public class Подтверждающий_документ
    {
        public string Название { get; set; }
        public string Номер { get; set; }
    }

    public class Ценные_бумаги
    {
        public string Вид { get; set; }
        public string Эмитент { get; set; }
        public double Количество { get; set; }
    }

    public class Недвижимое_имущество
    {
        public string Вид { get; set; }
        public string Наименование { get; set; }
        public double Площадь { get; set; }
        public string Адрес { get; set; }
        public string Кадастровый_номер { get; set; }
    }

    public class Транспортные_средства
    {
        public string Вид { get; set; }
        public string Наименование { get; set; }
        public string Год_выпуска { get; set; }
        public string VIN { get; set; }
    }

    /// <summary>
    /// Public const strings are copied into every assembly that references them, so changing a
    /// value here takes effect there only after those assemblies are rebuilt.
    /// </summary>
    public class Тип_исполнения
    {
        public const string ДЕНЕЖНЫЕ_СРЕДСТВА = "Денежные средства";
        public const string НЕДВИЖИМОЕ_ИМУЩЕСТВО = "Недвижимое имущество";
        public const string ТРАНСПОРТНЫЕ_СРЕДСТВА = "Транспортные средства";
        public const string ЦЕННЫЕ_БУМАГИ = "Ценные бумаги";
        public const string УСЛУГА = "Услуга";
        public const string ДЕБИТОРСКАЯ_ЗАДОЛЖНОСТЬ = "Дебиторская задолженность";
        public const string ИСКЛЮЧИТЕЛЬНЫЕ_ПРАВА = "Исключительные права";
        public const string ДВИЖИМОЕ_ИМУЩЕСТВО = "Движимое имущество";
        public const string ИНОЕ = "Иное";
    }
}
