/*
 * Describes the machine through its BIOS, disk drive and operating system data, and converts that
 * description to and from a small XML text. One constructor collects the data, taking the cached
 * objects from Provider.Instance when it is initialised and otherwise building new ones at the
 * requested level; the other constructor parses text made by ToString. ToString writes an mi root
 * with bi, dd and os children, and FromString reads exactly those names back, so a round trip
 * rebuilds all three objects. Any unexpected element makes the parse throw.
 */
using System;
using System.Collections;
using System.Xml;

namespace GALRIRIX.License
{
    class MachineInfo
    {
        protected WMI_BIOSInfo _BIOS;
        protected WMI_DiskDriveInfo _DiskDrives;
        protected WMI_OSInfo _OS;

        private const String DATE_EXCHANGE_FORMAT = "yyyyMMdd";

        /// <summary>
        /// The level is used only when new objects are built; the cached provider objects are taken
        /// whatever the level.
        /// </summary>
        public MachineInfo(int MachineInfoLevel)
        {
            if (Provider.Instance.IsInit())
            {
                _BIOS = Provider.Instance.BIOS;
                _DiskDrives = Provider.Instance.DiskDrive;
                _OS = Provider.Instance.OS;
            }
            else
            {
                _BIOS = new WMI_BIOSInfo(MachineInfoLevel);
                _DiskDrives = new WMI_DiskDriveInfo(MachineInfoLevel);
                _OS = new WMI_OSInfo(MachineInfoLevel);
            }
        }

        public MachineInfo(string s)
        {
            FromString(s);
        }

        /// <summary>
        /// Replaces fields from the text. The root must be mi. A child that is absent leaves its
        /// field as it was, which is null for an object built from text, and a repeated child is
        /// read again so the later one wins. The resolver is cleared so that loading does not fetch
        /// external resources.
        /// </summary>
        public void FromString(string Value)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.PreserveWhitespace = true;
            doc.LoadXml(Value);

            if (doc.DocumentElement.Name == "mi")
            {
                foreach (XmlElement element in doc.DocumentElement)
                {
                    if (element.NodeType == XmlNodeType.Element)
                    {
                        switch (element.Name)
                        {
                            case "bi":
                                BIOSFromString(element);
                                break;
                            case "dd":
                                DDFromString(element);
                                break;
                            case "os":
                                OSFromString(element);
                                break;
                            default:
                                throw new Exception("Failed to parse system information: unknown element \"" + element.Name + "\"");
                        }
                    }
                    else
                        throw new Exception("Failed to parse system information: invalid element type \"" + element.NodeType.ToString() + "\"");
                }
            }
            else
                throw new Exception("Failed to parse system information: invalid root element \"" + doc.DocumentElement.Name + "\"");
        }

        public override string ToString()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("mi");
            doc.AppendChild(root);
            BIOSToString(doc, root);
            DDtoString(doc, root);
            OStoString(doc, root);
            // No declaration node is added, so the text is just the mi element, without
            // indentation.
            return doc.OuterXml.ToString();
        }

        /// <summary>
        /// Each BIOS property becomes one child text element under bi; these names must match the
        /// cases in BIOSFromString.
        /// </summary>
        private void BIOSToString(XmlDocument doc, XmlElement element)
        {
            XmlElement biNode = doc.CreateElement("bi");
            element.AppendChild(biNode);
            WMI_BIOSInfo _BIOSCopy = _BIOS;
            XMLUtils.AppendTextNode(doc, biNode, "name", _BIOSCopy.Name);
            XMLUtils.AppendTextNode(doc, biNode, "caption", _BIOSCopy.Caption);
            XMLUtils.AppendTextNode(doc, biNode, "sernum", _BIOSCopy.SerialNumber);
            XMLUtils.AppendTextNode(doc, biNode, "biosver", _BIOSCopy.SMBIOSBIOSVersion);
            XMLUtils.AppendTextNode(doc, biNode, "biosmaj", _BIOSCopy.SMBIOSMajorVersion);
            XMLUtils.AppendTextNode(doc, biNode, "biosmin", _BIOSCopy.SMBIOSMinorVersion);
            XMLUtils.AppendTextNode(doc, biNode, "ver", _BIOSCopy.Version);
            _BIOSCopy = null;
        }

        /// <summary>
        /// Writes one drive element with a mod child for each index from 0 to DiskDriveCount-1;
        /// with zero drives the dd element stays empty. The element parameter is reassigned only
        /// after dd has been attached, so the root is unaffected.
        /// </summary>
        private void DDtoString(XmlDocument doc, XmlElement element)
        {
            XmlElement ddNode = doc.CreateElement("dd");
            element.AppendChild(ddNode);
            for (int i = 0, loopTo = _DiskDrives.DiskDriveCount - 1; i <= loopTo; i++)
            {
                element = doc.CreateElement("drive");
                ddNode.AppendChild(element);
                XMLUtils.AppendTextNode(doc, element, "mod", _DiskDrives[i]);
            }
        }

        private void OStoString(XmlDocument doc, XmlElement element)
        {
            XmlElement osNode = doc.CreateElement("os");
            element.AppendChild(osNode);
            WMI_OSInfo _OSCopy = _OS;
            XMLUtils.AppendTextNode(doc, osNode, "boot", _OSCopy.BootDevice);
            XMLUtils.AppendTextNode(doc, osNode, "name", _OSCopy.Name);
            // Written as a four-digit year followed by a two-digit month and day. The time of day
            // is dropped, and OSFromString reads it back as midnight.
            XMLUtils.AppendTextNode(doc, osNode, "instd", _OSCopy.InstallDate.ToString(DATE_EXCHANGE_FORMAT));
            XMLUtils.AppendTextNode(doc, osNode, "regu", _OSCopy.RegisteredUser);
            XMLUtils.AppendTextNode(doc, osNode, "sernum", _OSCopy.SerialNumber);
            XMLUtils.AppendTextNode(doc, osNode, "sysdir", _OSCopy.SystemDirectory);
            _OSCopy = null;
        }

        /// <summary>
        /// Every field starts empty, so a missing child gives an empty string instead of an error;
        /// an unknown child name throws and stops the whole parse.
        /// </summary>
        private void BIOSFromString(XmlElement element)
        {
            string name = String.Empty;
            string caption = String.Empty;
            string serial = String.Empty;

            string biosver = String.Empty;
            string biosmaj = String.Empty;
            string biosmin = String.Empty;
            string ver = String.Empty;

            foreach (XmlElement child in element)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                        case "name":
                            name = child.InnerText;
                            break;
                        case "caption":
                            caption = child.InnerText;
                            break;
                        case "sernum":
                            serial = child.InnerText;
                            break;
                        case "biosver":
                            biosver = child.InnerText;
                            break;
                        case "biosmaj":
                            biosmaj = child.InnerText;
                            break;
                        case "biosmin":
                            biosmin = child.InnerText;
                            break;
                        case "ver":
                            ver = child.InnerText;
                            break;
                        default:
                            throw new Exception("Failed to parse BIOS information: unknown element \"" + child.Name + "\"");
                    }
                }
                else
                    throw new Exception("Failed to parse BIOS information: invalid element type \"" + child.NodeType.ToString() + "\"");
            }

            _BIOS = new WMI_BIOSInfo(name, caption, serial, biosver, biosmaj,
                                     biosmin, ver);
        }

        /// <summary>
        /// Collects the drive models in document order. GetElementsByTagName searches all
        /// descendants of a drive, and exactly one mod must be found or the parse throws.
        /// </summary>
        private void DDFromString(XmlElement element)
        {
            ArrayList arDD = new ArrayList();
            foreach (XmlElement child in element)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                        case "drive":
                            XmlNodeList content = child.GetElementsByTagName("mod");
                            if (content.Count == 1)
                                arDD.Add(content.Item(0).InnerText);
                            else
                                throw new Exception("Failed to parse Disk Drive information: no model");
                            break;
                        default:
                            throw new Exception("Failed to parse Disk Drives information: unknown element \"" + child.Name + "\"");
                    }
                }
                else
                    throw new Exception("Failed to parse Disk Drives information: invalid element type \"" + child.NodeType.ToString() + "\"");
            }

            _DiskDrives = new WMI_DiskDriveInfo(arDD);
        }

        /// <summary>
        /// As in the BIOS reader, a missing child gives an empty value, and a missing instd leaves
        /// the default DateTime. ParseExact with a null provider uses the current culture and
        /// throws FormatException for text not in yyyyMMdd form.
        /// </summary>
        private void OSFromString(XmlElement element)
        {
            String bootDevice = String.Empty;
            String name = String.Empty;
            DateTime installDate = new DateTime();
            String registeredUser = String.Empty;
            String serial = String.Empty;
            String systemDirectory = String.Empty;

            foreach (XmlElement child in element)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                        case "boot":
                            bootDevice = child.InnerText;
                            break;
                        case "name":
                            name = child.InnerText;
                            break;
                        case "instd":
                            installDate = System.DateTime.ParseExact(child.InnerText, DATE_EXCHANGE_FORMAT, null);
                            break;
                        case "regu":
                            registeredUser = child.InnerText;
                            break;
                        case "sernum":
                            serial = child.InnerText;
                            break;
                        case "sysdir":
                            systemDirectory = child.InnerText;
                            break;
                        default:
                            throw new Exception("Failed to parse OS information: unknown element \"" + child.Name + "\"");
                    }
                }
                else
                    throw new Exception("Failed to parse OS information: invalid element type \"" + child.NodeType.ToString() + "\"");
            }

            _OS = new WMI_OSInfo(bootDevice, name, installDate, registeredUser, serial, systemDirectory);
        }

    }
}
