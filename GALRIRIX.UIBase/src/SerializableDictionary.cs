/*
 * Lets a Dictionary pass through XmlSerializer by implementing IXmlSerializable. WriteXml emits
 * one item element per entry, with a key child and a value child, each holding what that type's
 * own XmlSerializer writes; ReadXml reads the same shape back into the dictionary. The two Convert
 * methods copy between this type and a plain Dictionary and pass null through.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: each entry is an item element with a key
    /// and a value element.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public static SerializableDictionary<TKey, TValue> Convert(Dictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }
            // The copy uses the default key comparer, whatever comparer the source dictionary had.
            var result = new SerializableDictionary<TKey, TValue>();
            foreach (var pair in dictionary)
            {
                result.Add(pair.Key, pair.Value);
            }
            return result;
        }

        /// <summary>
        /// new Dictionary(dictionary) also takes the default comparer, not the source's.
        /// </summary>
        public static Dictionary<TKey, TValue> Convert(SerializableDictionary<TKey, TValue> dictionary)
        {
            return dictionary == null ? null : new Dictionary<TKey, TValue>(dictionary);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            // Checked before moving on: an empty <dictionary/> has no end tag, so after stepping
            // past it the method returns at once.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
            {
                return;
            }
            reader.MoveToContent();
            // Loops until the wrapper's end tag. Each pass reads item, key and value and their end
            // tags in this fixed order, so other element names or another order make the reader
            // throw.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // The indexer rather than Add, so a repeated key keeps its last value instead of
                // throwing.
                this[key] = value;
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag so the reader is left after this element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the items; the caller writes the wrapper element itself.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
