/*
 * Classes that System.Xml.Serialization maps onto the datamart document, plus a helper for its
 * date strings. The root holds a schema string, a report date and an array of categories. Each
 * category holds arrays of objects, receivables and property held by third parties; these three
 * item classes implement IЭлементКатегории, so DatamartMassObjectAdapter can convert them. Nested
 * classes carry cost, quantity, write-off, pledge, sale, real estate, vehicle and cash details.
 * Only the root report date is parsed into a DateTime; every other date stays a plain string.
 */
using System;

namespace GALRIRIX.FA.Interop.Services.Datamart
{
    #region Helper class

    /// <summary>
    /// Осуществляет преобразование Nullable DateTime к формату Витрины и обратно
    /// </summary>
    public class XMLModelDateHelper
    {
        /// <summary>
        /// Pads day and month to two digits and leaves the year unpadded, so day 5 and month 3
        /// become "05.03." followed by the full year. A null date gives an empty string.
        /// </summary>
        public static string GetDateString(DateTime? date)
        {
            if(!date.HasValue)
            {
                return string.Empty;
            }

            return string.Format("{0:00}.{1:00}.{2}", date.Value.Day, date.Value.Month, date.Value.Year);
        }

        /// <summary>
        /// DateTime.Parse uses the current culture, so the accepted formats depend on it, and an
        /// unparsable string throws FormatException. Null or empty input gives null.
        /// </summary>
        public static DateTime? SetDate(string dateValue)
        {
            if (!string.IsNullOrEmpty(dateValue))
            {
                return DateTime.Parse(dateValue);
            }

            return null;
        }
    }
    #endregion

    /// <summary>
    /// XmlRoot sets the element name and namespace that the serializer expects for the root
    /// element.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRoot("Оперативно_рабочая_информация_о_конкурсной_массе", Namespace = "myNamespace")]
    public class Оперативно_рабочая_информация_о_конкурсной_массе
    {
        public string Схема { get; set; }
        
        /// <summary>
        /// Backing store for Информация_на_дату. The XML sees only the string property, which
        /// converts through XMLModelDateHelper on every get and set.
        /// </summary>
        private DateTime? _date;

        /// <summary>
        /// A value read back is re-formatted from the parsed date, not the stored text. An empty or
        /// null value reads back as an empty string.
        /// </summary>
        public string Информация_на_дату
        {
            get
            {
                return XMLModelDateHelper.GetDateString(_date);
            }
            set
            {
                _date = XMLModelDateHelper.SetDate(value);
            }
        }

        public Категория[] Конкурсная_масса { get; set; }
    }

    /// <summary>
    /// Nothing here initializes the three arrays, so each stays null unless it is set.
    /// </summary>
    public class Категория
    {
        public string Группа { get; set; }

        public Объект[] Объекты { get; set; }

        public Задолженность[] Дебиторская_задолженность { get; set; }

        public Имущество[] Имущество_у_третьих_лиц { get; set; }
    }


    /// <summary>
    /// Of the three item kinds, only Объект carries its own Guid, which the adapter keeps as the
    /// group ID; the other two get Guid.Empty.
    /// </summary>
    public class Объект: IЭлементКатегории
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

        public Дополнительная_информация_недвижимость Дополнительная_информация_недвижимость { get; set; }

        public Информация_о_транспортном_средстве Дополнительная_информация_транспорт { get; set; }

        public Информация_о_денежных_средствах Дополнительная_информация_денежные_средства { get; set; }

        public string Доп_информация { get; set; }
    }

    /// <summary>
    /// Holds a fractional count with a free-text unit, both copied unchanged into the mass model.
    /// </summary>
    public class Количество
    {
        public double Единиц { get; set; }

        public string Мера { get; set; }
    }

    /// <summary>
    /// Valuations shared by Объект and Имущество. The adapter maps them, in this order, to
    /// PriceBalance, PricePermanent and PriceEstimation.
    /// </summary>
    public class Стоимость
    {
        public double Первоначальная { get; set; }

        public double Остаточная { get; set; }

        public double Оценочная { get; set; }
    }

    /// <summary>
    /// Write-off of an object is recorded as a flag with a string date. Списание_Задолженности
    /// records an amount instead.
    /// </summary>
    public class Списание
    {
        public bool Списано { get; set; }

        public string Дата_списания { get; set; }

        /// <summary>Основание списания</summary>
        public string Основание { get; set; }
    }

    public class Списание_Задолженности
    {
        public double Сумма_списания { get; set; }

        public string Дата_списания { get; set; }

        /// <summary>Основание списания</summary>
        public string Основание { get; set; }
    }
    
    /// <summary>
    /// Only Объект_залога reaches the mass model, where it becomes the pledge flag.
    /// </summary>
    public class Залог
    {
        public bool Объект_залога { get; set; }

        public string Кредитор { get; set; }

        public Guid ID_Кредитора { get; set; }
    }

    /// <summary>
    /// Sale of an object. Продажа_задолженности has the same shape, with its flag named for a sold
    /// receivable.
    /// </summary>
    public class Продажа
    {
        public bool Продан { get; set; }

        public double Цена { get; set; }

        public string Номер_договора { get; set; }

        public string Дата_договора { get; set; }
    }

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

        /// <summary>Дата гос. регистрации</summary>
        public string Дата_гос_регистрации { get; set; }

        /// <summary>Номер гос. регистрации</summary>
        public string Номер_гос_регистрации { get; set; }

        /// <summary>Основание гос. регистрации</summary>
        public string Основание_гос_регистрации { get; set; }

        public string Дата_гос_регистрации_прекращения_права { get; set; }

        public string Ограничения_права { get; set; }
    }

    public class Информация_о_транспортном_средстве
    {
        /// <summary>Дата учета ТС в регистрирующем органе</summary>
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
        /// <summary>Наличные/Безналичные</summary>
        public string Тип { get; set; }

        public string Банк { get; set; }

        public string Банк_ИНН { get; set; }

        public string Банк_БИК { get; set; }

        public string Счет { get; set; }
    }

    /// <summary>
    /// The adapter maps the original, current and estimated amounts to the balance, permanent and
    /// estimation prices. It uses Дебитор.Наименование in the generated name.
    /// </summary>
    public class Задолженность: IЭлементКатегории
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

        /// <summary>Частично погашена дебитором</summary>
        public double Погашено_дебитором { get; set; }

        /// <summary>Взыскана по ИЛ</summary>
        public double Взыскано_по_исполнительному_листу { get; set; }

        /// <summary>
        /// A written-off amount, unlike the boolean Списано on Списание.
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

    public class  Основание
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
    /// Третье_лицо holds the third party only as free text; the adapter uses just Наименование and
    /// Стоимость.
    /// </summary>
    public class Имущество: IЭлементКатегории
    {
        public long Номер { get; set; }

        public string Наименование { get; set; }

        public Стоимость Стоимость { get; set; }

        public string Третье_лицо { get; set; }

        public string Доп_информация { get; set; }
    }
}
