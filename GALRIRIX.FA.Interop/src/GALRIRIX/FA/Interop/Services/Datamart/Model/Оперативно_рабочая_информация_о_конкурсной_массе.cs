/*
 * Defines the classes that XmlSerializer maps to and from an XML document whose root element is
 * Оперативно_рабочая_информация_о_конкурсной_массе in namespace "myNamespace". The root holds a
 * schema string, a date and an array of Категория. Each Категория groups three arrays of items,
 * built from Объект, Задолженность and Имущество, the three classes here that implement
 * IЭлементКатегории. Items nest smaller classes for quantity, prices, write-off, pledge, sale and
 * type-specific details. Element names come straight from the property names, so renaming a
 * property changes the XML that is read and written.
 */
using System;
using System.Xml.Serialization;
using GALRIRIX.FA.Interop.Services.Datamart.Helper;

namespace GALRIRIX.FA.Interop.Services.Datamart.Model
{
    /// <summary>
    /// Класс, представляющий полезную нагрузку
    /// </summary>
    [Serializable]
    [XmlRoot("Оперативно_рабочая_информация_о_конкурсной_массе", Namespace = "myNamespace")]
    public class Оперативно_рабочая_информация_о_конкурсной_массе
    {
        #region Приватные поля

        /// <summary>
        /// Holds the parsed date. XmlSerializer ignores this private field, so it is reached only
        /// through Информация_на_дату.
        /// </summary>
        private DateTime? _date;

        #endregion

        public string Схема { get; set; }
        /// <summary>
        /// The getter rebuilds the text with XMLModelDateHelper.GetDateString from the stored
        /// DateTime?, so what gets written depends on that helper rather than on the text
        /// originally assigned.
        /// </summary>
        public string Информация_на_дату
        {
            get { return XMLModelDateHelper.GetDateString(_date); }
            set { _date = XMLModelDateHelper.SetDate(value); }
        }
        /// <summary>
        /// Written as a Конкурсная_масса wrapper element with one Категория child per array entry.
        /// </summary>
        public Категория[] Конкурсная_масса { get; set; }
    }

    /// <summary>
    /// Each array becomes its own wrapper element, and a null array is left out of the XML
    /// entirely.
    /// </summary>
    public class Категория
    {
        public string Группа { get; set; }
        public Объект[] Объекты { get; set; }
        public Задолженность[] Дебиторская_задолженность { get; set; }
        public Имущество[] Имущество_у_третьих_лиц { get; set; }
    }

    /// <summary>
    /// The Guid, long, double and bool members are value types. An element missing from incoming
    /// XML leaves them at Guid.Empty, 0 or false, never null.
    /// </summary>
    public class Объект : IЭлементКатегории
    {
        public Guid ID_Объекта { get; set; }
        public string Подгруппа { get; set; }
        public long Номер { get; set; }
        public string Инвентарный_номер { get; set; }
        public string Наименование { get; set; }
        public string Год_выпуска { get; set; }
        public Количество Количество { get; set; }
        public Стоимость Стоимость { get; set; }
        public Списание Списание { get; set; }
        public bool В_наличии { get; set; }
        public bool На_балансе { get; set; }
        public Залог Залог { get; set; }
        public Продажа Продажа { get; set; }
        /// <summary>
        /// The three additional-information sections are optional reference members, and a null one
        /// is omitted on output.
        /// </summary>
        public Дополнительная_информация_недвижимость Дополнительная_информация_недвижимость { get; set; }
        /// <summary>
        /// The XML element takes the property name Дополнительная_информация_транспорт, not the
        /// class name Информация_о_транспортном_средстве.
        /// </summary>
        public Информация_о_транспортном_средстве Дополнительная_информация_транспорт { get; set; }
        public Информация_о_денежных_средствах Дополнительная_информация_денежные_средства { get; set; }
        public string Доп_информация { get; set; }
    }

    /// <summary>
    /// Единиц is a double, so fractional quantities are possible, with the unit given as free text
    /// in Мера.
    /// </summary>
    public class Количество
    {
        public double Единиц { get; set; }
        public string Мера { get; set; }
    }

    /// <summary>
    /// Shared by Объект and Имущество. The three prices are independent values with no check
    /// between them.
    /// </summary>
    public class Стоимость
    {
        public double Первоначальная { get; set; }
        public double Остаточная { get; set; }
        public double Оценочная { get; set; }
    }

    /// <summary>
    /// Write-off for an Объект is a bool flag with date and reason, whereas Списание_Задолженности
    /// below carries an amount instead of a flag.
    /// </summary>
    public class Списание
    {
        public bool Списано { get; set; }
        /// <summary>
        /// Dates inside items are plain strings passed through unchanged, unlike the root date,
        /// which goes through XMLModelDateHelper.
        /// </summary>
        public string Дата_списания { get; set; }
        public string Основание { get; set; }
    }

    public class Списание_Задолженности
    {
        public double Сумма_списания { get; set; }
        public string Дата_списания { get; set; }
        public string Основание { get; set; }
    }

    /// <summary>
    /// ID_Кредитора is a Guid, so it stays Guid.Empty when the XML gives no creditor id.
    /// </summary>
    public class Залог
    {
        public bool Объект_залога { get; set; }
        public string Кредитор { get; set; }
        public Guid ID_Кредитора { get; set; }
    }

    public class Продажа
    {
        public bool Продан { get; set; }
        public double Цена { get; set; }
        public string Номер_договора { get; set; }
        public string Дата_договора { get; set; }
    }

    /// <summary>
    /// Same shape as Продажа, but Задолженность_продана replaces Продан, so sold objects and sold
    /// debts use different element names.
    /// </summary>
    public class Продажа_задолженности
    {
        public bool Задолженность_продана { get; set; }
        public double Цена { get; set; }
        public string Номер_договора { get; set; }
        public string Дата_договора { get; set; }
    }

    public class Дополнительная_информация_недвижимость
    {
        public string Кадастровый_номер { get; set; }
        public string Назначение { get; set; }
        public string Площадь { get; set; }
        public string Адрес { get; set; }
        public string Вид_права { get; set; }
        public string Дата_гос_регистрации { get; set; }
        public string Номер_гос_регистрации { get; set; }
        public string Основание_гос_регистрации { get; set; }
        public string Дата_гос_регистрации_прекращения_права { get; set; }
        public string Ограничения_права { get; set; }
    }

    public class Информация_о_транспортном_средстве
    {
        public string Дата_учета { get; set; }
        public string Цвет { get; set; }
        public string Гамма { get; set; }
        public string Номер_двигателя { get; set; }
        public string Номер_кузова { get; set; }
        public string Номер_шасси { get; set; }
        public string Номер_ПТС { get; set; }
        public string Номер_свидетельства { get; set; }
        public string Мощность { get; set; }
        public string VIN { get; set; }
    }

    public class Информация_о_денежных_средствах
    {
        public string Тип { get; set; }
        public string Банк { get; set; }
        public string Банк_ИНН { get; set; }
        public string Банк_БИК { get; set; }
        public string Счет { get; set; }
    }

    /// <summary>
    /// Alongside the two debt amounts, it keeps separate totals for repaid, recovered by writ, and
    /// written off.
    /// </summary>
    public class Задолженность : IЭлементКатегории
    {
        public long Номер { get; set; }
        public Дебитор Дебитор { get; set; }
        public double Сумма_задолженности { get; set; }
        public double Сумма_задолженности_текущая { get; set; }
        public string Дата_возникновения { get; set; }
        public Основание Основание { get; set; }
        public double Оценочная_стоимость { get; set; }
        public bool Предъявлено { get; set; }
        public Продажа_задолженности Продажа { get; set; }
        public string Доп_информация { get; set; }
        public double Погашено_дебитором { get; set; }
        public double Взыскано_по_исполнительному_листу { get; set; }
        /// <summary>
        /// Here Списано is an amount (double), while Списание.Списано on objects is a bool.
        /// </summary>
        public double Списано { get; set; }
    }

    public class Дебитор
    {
        public string Наименование { get; set; }
        public string Адрес { get; set; }
        public string ИНН { get; set; }
        public string ОГРН { get; set; }
    }

    public class Основание
    {
        public string Вид_документа { get; set; }
        public string Номер_документа { get; set; }
        public string Дата_документа { get; set; }
    }

    public class Взыскание
    {
        public double Сумма_взыскания { get; set; }
        public string Дата_взыскания { get; set; }
    }

    /// <summary>
    /// Reuses Стоимость but, unlike Объект, has no Guid id.
    /// </summary>
    public class Имущество : IЭлементКатегории
    {
        public long Номер { get; set; }
        public string Наименование { get; set; }
        public Стоимость Стоимость { get; set; }
        public string Третье_лицо { get; set; }
        public string Доп_информация { get; set; }
    }
}
