using System;
using System.ComponentModel;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Форматирование значений для показа и отчетов
    /// </summary>
    public static class Formatters
    {
        /// <summary>
        /// Текст атрибута Description значения перечисления, иначе его имя
        /// </summary>
        public static string FormatEnum(Enum value)
        {
            if (value == null)
                return string.Empty;
            var field = value.GetType().GetField(value.ToString());
            var attrs = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attrs != null && attrs.Length > 0 ? attrs[0].Description : value.ToString();
        }

        /// <summary>
        /// DateTime.MinValue означает "нет даты" и дает пустую строку
        /// </summary>
        public static string FormatDate(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString("dd.MM.yyyy");
        }

        public static string FormatDateTime(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString("dd.MM.yyyy HH:mm");
        }

        public static string FormatDateLong(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString("«dd» MMMM yyyy г.", Locale.Instance.Culture);
        }

        public static string FormatBoolean(bool value)
        {
            return value ? "Да" : "Нет";
        }
    }

    public static class FmtConsts
    {
        /// <summary>
        /// Отступ для трассировки уровня level
        /// </summary>
        public static string GetSep(int level)
        {
            return new string(' ', Math.Max(level, 0) * 2);
        }
    }
}
