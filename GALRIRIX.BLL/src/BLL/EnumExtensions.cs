/*
 * Returns an enum value's DescriptionAttribute text, or its name when the field has none.
 */
using System.ComponentModel;
using System.Linq;

namespace GALRIRIX.BLL
{
    public static class EnumExtensions
    {
        public static string GetDescription<T>(this T item) where T : struct
        {
            // GetField gives null when ToString is no field name.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])typeof(T).GetField(item.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length > 0)
                return attributes.First().Description;
            else
                return item.ToString();
        }
    }
}
