/*
 * Describes a machine through BIOS, disk drive and operating system details and converts that
 * description to and from XML. The integer constructor builds the three parts from the given
 * MachineInfoLevel, while the string constructor parses XML of the shape ToString produces.
 * ToString writes a MachineInfo root with HW, Mounted and OS children. LoadFromXml accepts those
 * children in any order, and each Read method replaces its field with a new object built from the
 * element's text. Parsing is strict: an unknown tag at any level throws instead of being skipped.
 */
using System;
using System.Management;
using System.Xml;
using System.Collections;
using App;

namespace GALRIRIX.FA.License
{
	public class MachineInfo
	{
		private BiosInfo _BIOS;
		private DiskDriveInfo _DiskDrives ;
		private OperatingSystemInfo _OS;


		/// <summary>
		/// Used both to write and to parse InstallDate. Both sides use the current culture, so the
		/// text reads back reliably under the culture it was written with.
		/// </summary>
		private string DATE_EXCHANGE_FORMAT = "dd.MM.yyyy HH:mm:ss" ;
		
		public MachineInfo( int MachineInfoLevel )
		{
			_BIOS = new BiosInfo( MachineInfoLevel ) ;
			_DiskDrives = new DiskDriveInfo(MachineInfoLevel ) ;
			_OS = new OperatingSystemInfo(MachineInfoLevel) ;
		}

		public MachineInfo( string s  )
		{
			// A missing HW, OS or Mounted child leaves the matching field null.
			this.LoadFromXml(s) ;
		}


		private void LoadFromXml( string s)
		{
			XmlDocument d = new XmlDocument() ;
			d.PreserveWhitespace = true ;
			d.LoadXml(s);
			// The root must be named MachineInfo; any other root name throws.
			if (d.DocumentElement.Name == "MachineInfo")
			{
				
				foreach(XmlElement element in d.DocumentElement)
				{
					if (element.NodeType == XmlNodeType.Element)
					{
						// A repeated child is read again, and the later one wins.
						switch (element.Name)
						{
							case "HW":
								ReadHardware( element );
								break ;
							case "OS":
								ReadOperatingSystem( element );
								break ;
							case "Mounted":
								ReadDrives( element );
								break ;
							default:
								throw new Exception("Тэг \"" + element.Name + "\" не соответствует ни одному узлу.");
						}	
					}
					else
						throw new Exception("Узел документа " + element.NodeType.ToString() + " не обрабатывается.");
				}
			}
			else
				throw new Exception("Тэг \"" + d.DocumentElement.Name + "\" не соответствует узлу MachineInfo.");
		}

		public override string ToString()
		{
			XmlDocument t = new XmlDocument() ;
			XmlElement x = t.CreateElement( "MachineInfo") ;
			t.AppendChild( x );
			// Children are written in the order HW, Mounted, OS.
			AppendHardware( t, x );
			AppendDrives( t, x );
			AppendOperatingSystem( t, x );
			return t.OuterXml.ToString();
		}


		private void AppendHardware( XmlDocument doc, XmlElement root )
		{
			XmlElement hwElement = doc.CreateElement( "HW" ) ;
			root.AppendChild( hwElement ) ;
			// Each BIOS value goes into its own child element, under exactly the tag names
			// ReadHardware accepts.
			XmlHelper.AppendTextElement( doc, hwElement, "Manufacturer", _BIOS.Name);
			XmlHelper.AppendTextElement( doc, hwElement, "Caption", _BIOS.Caption);
			XmlHelper.AppendTextElement( doc, hwElement, "SerialNumber", _BIOS.SerialNumber);
			XmlHelper.AppendTextElement( doc, hwElement, "SMBIOSBIOSVersion", _BIOS.SMBIOSBIOSVersion);
			XmlHelper.AppendTextElement( doc, hwElement, "SMBIOSMajorVersion", _BIOS.SMBIOSMajorVersion);
			XmlHelper.AppendTextElement( doc, hwElement, "SMBIOSMinorVersion", _BIOS.SMBIOSMinorVersion);
			XmlHelper.AppendTextElement( doc, hwElement, "Version", _BIOS.Version);
		}

		private void AppendDrives( XmlDocument doc, XmlElement root )
		{
			XmlElement drivesElement = doc.CreateElement( "Mounted") ;
			root.AppendChild( drivesElement ) ;
			// One Drive element is written per drive index from 0 to DiskDriveCount - 1, and zero
			// drives leaves Mounted empty.
			for ( int i = 0 ; i <= _DiskDrives.DiskDriveCount-1; i++ )
			{
				// root is reused as the current Drive element; being a parameter, this does not
				// change the caller's root element.
				root = doc.CreateElement( "Drive");
				drivesElement.AppendChild(root);
				XmlHelper.AppendTextElement( doc, root, "DeviceID", _DiskDrives.GetDeviceId( i )); 
				// The text written under SerialNumber comes from GetModel, and ReadDrives hands
				// that text back to DiskDriveInfo as its first list.
				XmlHelper.AppendTextElement( doc, root, "SerialNumber", _DiskDrives.GetModel( i ) );

			}				
		}

		private void AppendOperatingSystem( XmlDocument doc, XmlElement root )
		{
			XmlElement osElement = doc.CreateElement( "OS") ;
			root.AppendChild( osElement ) ;
			XmlHelper.AppendTextElement( doc, osElement, "BootDevice", _OS.BootDevice );
			// The OS name is written under the Manufacturer tag; ReadOperatingSystem reads it back
			// as the caption argument.
			XmlHelper.AppendTextElement( doc, osElement, "Manufacturer", _OS.Name );
			XmlHelper.AppendTextElement( doc, osElement, "InstallDate", _OS.InstallDate.ToString( DATE_EXCHANGE_FORMAT ));
			XmlHelper.AppendTextElement( doc, osElement, "RegisteredUser", _OS.RegisteredUser );
			XmlHelper.AppendTextElement( doc, osElement, "SerialNumber", _OS.SerialNumber );
			XmlHelper.AppendTextElement( doc, osElement, "SystemDirectory", _OS.SystemDirectory );
		}

		private void ReadHardware( XmlElement root )
		{
			string name =  string.Empty;
			string caption =  string.Empty;
			string serialNumber =  string.Empty;
			string sMBIOSBIOSVersion =  string.Empty;
			string sMBIOSMajorVersion =  string.Empty;
			string sMBIOSMinorVersion =  string.Empty;
			string version =  string.Empty;

			// A missing child tag leaves its value empty, and a repeated tag keeps the last text.
			foreach( XmlElement elem in root )
			{
				if ( elem.NodeType == XmlNodeType.Element)
				{
					switch (elem.Name)
					{
						case "Manufacturer":
							name = elem.InnerText;
							break;

						case "Caption":
							caption = elem.InnerText;
							break;

						case "SerialNumber":
							serialNumber = elem.InnerText;
							break;

						case "SMBIOSBIOSVersion":
							sMBIOSBIOSVersion = elem.InnerText;
							break;

						case "SMBIOSMajorVersion":
							sMBIOSMajorVersion = elem.InnerText;
							break;

						case "SMBIOSMinorVersion":
							sMBIOSMinorVersion = elem.InnerText;
							break;

						case "Version":
							version = elem.InnerText;
							break;
						default:
							throw new Exception("Тэг \"" + elem.Name + "\" не соответствует ни одному узлу.");
					}
				}
				else
					throw new Exception("Узел документа " + elem.NodeType.ToString() + " не обрабатывается.");
			}

			_BIOS = new BiosInfo( name, caption, serialNumber, sMBIOSBIOSVersion,
				sMBIOSMajorVersion, sMBIOSMinorVersion, version ) ;
			
		}

		private void ReadDrives( XmlElement root )
		{
			ArrayList s = new ArrayList() ;
			ArrayList n = new ArrayList() ;

			foreach( XmlElement elem in root )
			{
				if ( elem.NodeType == XmlNodeType.Element)
				{
					if (elem.Name == "Drive")
					{
						// GetElementsByTagName searches all descendants of the Drive element. Each
						// Drive must therefore hold exactly one DeviceID and exactly one
						// SerialNumber somewhere beneath it, or parsing throws.
						XmlNodeList lis = ((XmlElement)elem).GetElementsByTagName("DeviceID");
						if (lis.Count == 1)
						{
							n.Add( lis.Item(0).InnerText );
						}
						else 
							throw new Exception("Несоответствующий тэг Drive элемента Hardware ");

						lis = ((XmlElement)elem).GetElementsByTagName("SerialNumber");
						if (lis.Count == 1)
						{
							s.Add( lis.Item(0).InnerText );
						}
						else 
							throw new Exception("Несоответствующий тэг Drive элемента Hardware ");
					}
					else
						throw new Exception("Тэг \"" + elem.Name + "\" не соответствует ни одному узлу.");
				}
				else
					throw new Exception("Узел документа " + elem.NodeType.ToString() + " не обрабатывается.");
			}
			// s and n are filled in step, so index i of each list belongs to the same Drive; s
			// holds the SerialNumber texts and n the DeviceID texts.
			_DiskDrives = new DiskDriveInfo(s, n ) ;
		}

		private void ReadOperatingSystem( XmlElement root )
		{
			string bootDevice =  string.Empty;
			string caption =  string.Empty;
			// InstallDate stays DateTime.MinValue when the tag is absent.
			DateTime installDate =  DateTime.MinValue;
			string registeredUser =  string.Empty;
			string serialNumber =  string.Empty;
			string systemDirectory = string.Empty ;

			foreach( XmlElement elem in root )
			{
				if ( elem.NodeType == XmlNodeType.Element)
				{
					switch (elem.Name)
					{
						case "BootDevice":
							bootDevice = elem.InnerText;
							break;

						case "Manufacturer":
							caption = elem.InnerText;
							break;

						case "InstallDate":
							// ParseExact throws unless the text matches DATE_EXCHANGE_FORMAT
							// exactly: two-digit day and month, a four-digit year, and 24-hour
							// time with seconds.
							installDate = DateTime.ParseExact( elem.InnerText, DATE_EXCHANGE_FORMAT,null );
							break;

						case "RegisteredUser":
							registeredUser = elem.InnerText;
							break;

						case "SerialNumber":
							serialNumber = elem.InnerText;
							break;

						case "SystemDirectory":
							systemDirectory = elem.InnerText;
							break;
						default:
							throw new Exception("Тэг \"" + elem.Name + "\" не соответствует ни одному узлу.");
					}
				}
				else
					throw new Exception("Узел документа " + elem.NodeType.ToString() + " не обрабатывается.");
			}

			_OS = new OperatingSystemInfo( bootDevice, caption, installDate, registeredUser, serialNumber, systemDirectory) ;
		}
	}
}
