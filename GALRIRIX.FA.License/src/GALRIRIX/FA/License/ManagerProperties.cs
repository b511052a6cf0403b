/*
 * Stores one manager's fields as entries of a string-keyed dictionary, with typed properties over
 * fixed keys, and a Base64 text form that ManagerCollection uses. ToString flattens the entries
 * into an ArrayList of alternating keys and values, serializes it with XmlSerializer, and encodes
 * the UTF-8 bytes as Base64. FromString reverses those steps and re-adds the pairs.
 */
using System;
using System.IO ;
using System.Collections;
using System.Xml.Serialization ;

namespace GALRIRIX.FA.License
{

	public class ManagerProperties :DictionaryBase
	{
		/// <summary>
		/// Manager first name
		/// </summary>
		public string FirstName
		{
			// The string getters call ToString on the stored value, so reading a name or
			// DeveloperPackage before it is set throws NullReferenceException; CreateManagerInfo
			// sets all three names first.
			get{ return  Dictionary["FirstName"].ToString();  }
			set{ Dictionary["FirstName"] = value ;}
		}

		/// <summary>
		/// Manager last name
		/// </summary>
		public string LastName 
		{
			get{return Dictionary["LastName"].ToString(); }
			set{Dictionary["LastName"]=value ;}
		}

		/// <summary>
		/// Manager middle name
		/// </summary>
		public string MiddleName
		{
			get{return	Dictionary["MiddleName"].ToString(); }
			set{Dictionary["MiddleName"]=value ;}
		}

		/// <summary>
		/// Account registrar
		/// </summary>
		public string RegistrarName 
		{
			// Plain concatenation without separators, so LastName "AB" with FirstName "C" and
			// LastName "A" with FirstName "BC" give the same name "ABC".
			get { 				return string.Format( "{0}{1}{2}",
									this.LastName,this.FirstName,this.MiddleName );  }
		}

		public DateTime InitDate
		{
			get
			{
				// A missing key gives the 1900 default instead of throwing; KeyDate and
				// SupportKeyDate behave the same way.
				if ( Dictionary["InitDate"] == null )
					return new DateTime( 1900, 1,1 ) ;
				else
					return (DateTime) Dictionary["InitDate"];
			}
			set{Dictionary["InitDate"] = value;}
		}

		public DateTime KeyDate
		{
			get
			{
				if ( Dictionary["KeyDate"] == null )
					return new DateTime( 1900, 1,1 ) ;
				else
					return (DateTime) Dictionary["KeyDate"];
			}
			set{Dictionary["KeyDate"] = value;}
		}

		public string DeveloperPackage
		{
			get{return	Dictionary["DeveloperPackage"].ToString(); }
			set{Dictionary["DeveloperPackage"]=value ;}
		}

		public int  MachineInfoLevel
		{
			get
			{
				// A missing level reads as 0.
				if (! this.Dictionary.Contains("MachineInfoLevel"))
				{
					return 0 ;
				}
				return (int) this.Dictionary["MachineInfoLevel"];
			}
			set{ this.Dictionary["MachineInfoLevel"] = value ; }
		}

		public DateTime SupportKeyDate
		{
			get
			{
				if ( Dictionary["SupportKeyDate"] == null )
					return new DateTime( 1900, 1,1 ) ;
				else
					return (DateTime) Dictionary["SupportKeyDate"];
			}
			set{Dictionary["SupportKeyDate"] = value;}
		}

		/// <summary>
		/// Return given property
		/// </summary>
		/// <param name="Key">Property Name</param>
		public object this[object Key]
		{
			get { return Dictionary[Key] ;	}
			set { Dictionary[Key] = value; }
		}

		/// <summary>
		/// Adds given profile 
		/// </summary>
		public void Add (object Key, object Value)
		{ 
			Dictionary.Add (Key, Value);
		}
		

		/// <summary>
		/// Removes property
		/// </summary>
		public void Remove (object Key)
		{ 
			Dictionary.Remove (Key);
		}
		
		/// <summary>
		/// Does the property exist ?
		/// </summary>
		public bool Contains( object Key ) 
		{	
			return Dictionary.Contains( Key );  
		}

		public override string  ToString()
		{
			try
			{
				ArrayList jj = new ArrayList();
				// Entries come out in the dictionary's enumeration order, and FromString does not
				// depend on it because it re-adds each key with its value.
				foreach(DictionaryEntry  n in Dictionary )
				{
					jj.Add( n.Key ) ;
					jj.Add( n.Value ) ;
				}

				XmlSerializer s = new XmlSerializer( typeof(ArrayList ) );
				StringWriter f = new StringWriter() ;
				try 
				{
					s.Serialize(f , jj);
				} 
				finally
				{
					f.Close() ;
				}
				return Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( f.ToString() )) ;
			}
			catch
			{
				// Any failure during serialization gives an empty string.
				return string.Empty ;
			}
		}

		public static ManagerProperties FromString( string s )
		{
			try
			{
				ArrayList items = new ArrayList() ;

				XmlSerializer d = new XmlSerializer( typeof(ArrayList ) );
				// Invalid Base64 or XML throws inside the try, so the result is null.
				StringReader r = new StringReader ( System.Text.Encoding.UTF8.GetString( System.Convert.FromBase64String(s) ) ) ;
				try
				{ 
					items =  (System.Collections.ArrayList)d.Deserialize(r) ;
				}
				finally
				{ 
					r.Close () ;
				}
				ManagerProperties l  = new ManagerProperties() ;
				// Items are read as key and value pairs; an odd count or a repeated key throws
				// inside the try, so FromString returns null.
				for ( int i  = 0 ; i < items.Count ; i+=2 )
				{
					l.Add( items[i], items[i+1] );
				}
				return l ;
			}
			catch
			{
				return null ;
			}
		}
	}
}
