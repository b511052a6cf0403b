/*
 * Lets enum members carry a code and a description; GetCode maps a value to its member field by
 * reflection and returns that field's attribute code, falling back to the value's text.
 */
using System;

namespace GALRIRIX.Common.DataMap
{
    /// <summary> Код и описание значения перечисления </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class CodeAndDescriptionAttribute : Attribute
    {
        public CodeAndDescriptionAttribute(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public string Code { get; private set; }
        public string Description { get; private set; }

        /// <summary> Код из атрибута значения; без атрибута - само значение строкой </summary>
        public static string GetCode(object value)
        {
            if (value == null) return null;
            // The field is found by the value's text, so a number with no member (for example "5")
            // or a combined value finds no field, leaving field null.
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (CodeAndDescriptionAttribute)GetCustomAttribute(field, typeof(CodeAndDescriptionAttribute));
            return attribute != null ? attribute.Code : value.ToString();
        }
    }
}
