/*
 * Keeps named license flags in a collection and stores the whole set as Base64 of its UTF-8 XML
 * form. ToString and FromString are inverse conversions.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace GALRIRIX.License
{
    /// <summary>
    /// Набор флагов хранилища лицензии (FlagItem по имени); хранится как XML в Base64
    /// </summary>
    public class FlagSet : Collection<FlagItem>
    {
        /// <summary>
        /// Linear scan that returns the first item with that name, or null if there is none; later
        /// items with the same name cannot be reached by name.
        /// </summary>
        public FlagItem this[string name]
        {
            get
            {
                foreach (FlagItem f in this)
                    if (f.Name == name)
                        return f;
                return null;
            }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        /// <summary>
        /// Читаемый вид набора (XML)
        /// </summary>
        public string GetString()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(FlagSet)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        public override string ToString()
        {
            // Encodes the XML from GetString; this Base64 text is what FromString reads back.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(GetString()));
        }

        /// <summary>
        /// Пустой набор, если строка не читается
        /// </summary>
        public static FlagSet FromString(string storage)
        {
            // Null input, bad Base64 and invalid XML all end in the catch, so a damaged store
            // reads as a set with no flags.
            try
            {
                using (var reader = new StringReader(Encoding.UTF8.GetString(Convert.FromBase64String(storage))))
                    return (FlagSet)new XmlSerializer(typeof(FlagSet)).Deserialize(reader);
            }
            catch
            {
                return new FlagSet();
            }
        }
    }
}
