/*
 * Adds a named child element to an XML element, either parsing the value as markup (AppendXmlNode)
 * or storing it as escaped text (AppendTextNode).
 */
using System.Xml;

namespace GALRIRIX.FA.License
{
    class XmlUtils
    {
        public static void AppendXmlNode(XmlDocument xmldom, XmlElement element, string name, string value)
        {
            XmlElement node = xmldom.CreateElement(name);
            // InnerXml parses the value, so malformed markup throws XmlException. The target
            // element must belong to the same document, or AppendChild throws.
            node.InnerXml = value;
            element.AppendChild(node);
        }

        public static void AppendTextNode(XmlDocument xmldom, XmlElement element, string name, string value)
        {
            XmlElement node = xmldom.CreateElement(name);
            node.InnerText = value;
            element.AppendChild(node);
        }
    }
}
