/*
 * Keeps the stored manager records as a typed list, looks them up by RegistrarName, and converts
 * the whole list to and from XML text. ToString writes a ManagerInfoList element holding one
 * Manager element per record, filled with that record's own ToString text. FromXml reads the same
 * shape back through ManagerProperties.FromString. The On* overrides reject anything that is not a
 * ManagerProperties, so the casts in the indexers and loops do not fail on stored items.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO ;
using System.Xml ;
using GALRIRIX.FA.License ;

namespace App
{
	internal class ManagerCollection : CollectionBase
	{
			
		/// <summary>
		/// Gets or sets the item at the specified index.
		/// </summary>
		/// <param name="index">The index of the item to be located/ set.</param>
		public ManagerProperties this[int index]
		{
		    get  {  return ((ManagerProperties)(List[index]));   }
			set  {  List[index] = value;  }
		}


		public ManagerProperties this[string key]
		{
			get
			{
				// The getter compares trimmed names and returns the first match, or null when
				// nothing matches.
				foreach( ManagerProperties t in this.List )
				{
					if ( t.RegistrarName.Trim() == key.Trim())
						return t ;
				}
				return null ;
			}
			set
			{
				// The setter replaces the first item whose untrimmed RegistrarName equals the new
				// value's, and appends the value when none does.
				if ( value == null)
					throw new NullReferenceException() ;

				for ( int i = 0 ; i <= List.Count - 1 ; i++ )
					if (((ManagerProperties)(List[i])).RegistrarName == value.RegistrarName)
					{
						List[i] = value ;
						return ;
					}
				List.Add( value ) ; 
			}
		}

		/// <summary>
		/// Добавление менеджера 
		/// </summary>
		/// <param name="value">Добавляемый компонент</param>
		/// <returns> Номер добавленного</returns>
		public int AddManager( ManagerProperties value ) { return (List.Add (value)); } 

		/// <summary>
		/// Нахождение положения некоторого компонента
		/// </summary>
		/// <param name="value">Позиция данного компонента будет найдена</param>
		public int IndexOfManager( ManagerProperties value ) { return (List.IndexOf (value)); }

		/// <summary>
		/// Вставить менеджера в заданную позицию
		/// </summary>
		/// <param name="index">Номер куда добавить</param>
		/// <param name="value">Добавляемое значение</param>
		public void InsertManager( int index, ManagerProperties value ) { List.Insert (index, value); }

		/// <summary>
		/// Удалить менеджера из списка
		/// </summary>
		/// <param name="value">Удаляемый из списка компонент</param>
		public void RemoveManagerItem( ManagerProperties value ) { List.Remove (value); }
		

		public bool ContainsManager( string RegistrarName)
		{
			// Unlike the string indexer, this compares names without trimming, so " X" and "X"
			// count as different here.
			foreach(object m in this.List )
			{
				if ( ((ManagerProperties)m).RegistrarName == RegistrarName )
					return true ;
			}
			return false ;
		}

		// Implementation of validation that occurs during insertion.
		protected override void OnInsert( int index, Object Value )		
		{
			if ( ! (Value is ManagerProperties))
				throw new ArgumentException(
					"Value must be of type DictionaryEntry.", "value");	
		}

		// Implementation of validation that occurs during removal.
		protected override void OnRemove( int index, Object Value )
		{
			if ( ! (Value is ManagerProperties))
				throw new ArgumentException(
					"Value must be of type DictionaryEntry.", "value");	
		}

		protected override void OnSet( int index, Object oldValue, Object newValue )
		{
			if ( ! (newValue is ManagerProperties))
				throw new ArgumentException(
					"Value must be of type DictionaryEntry.", "newValue");	
		}

		/// <summary>
		/// OnValidate is also called for null, so adding, inserting or removing null throws
		/// ArgumentException.
		/// </summary>
		protected override void OnValidate( Object Value )
		{
			if ( ! (Value is ManagerProperties))
				throw new ArgumentException(
					"Value must be of type DictionaryEntry.");	
		}

		public override string ToString()
		{
			try 
			{
				StringWriter w = new StringWriter();

				XmlTextWriter r  = new XmlTextWriter( w );
				r.WriteStartElement("ManagerInfoList");
					foreach(ManagerProperties m in this.List )
					{
						// Each record's Base64 text becomes the content of its own Manager
						// element.
						r.WriteElementString( "Manager", m.ToString() );
					}
				r.WriteEndElement();
				r.Close ();
				return w.ToString() ;
			}
			catch( Exception g)
			{
				// Any failure is reported through Alert.ShowErrorBox and yields an empty string.
				GALRIRIX.Common.Alert.ShowErrorBox( g );
				return string.Empty ;
			}
		}

		public static ManagerCollection FromXml( string s )
		{
			try
			{
				ManagerCollection r = new ManagerCollection() ;

				// The text is parsed as an element fragment, so it must start with the
				// ManagerInfoList element.
				XmlTextReader reader = new XmlTextReader( s, XmlNodeType.Element, null);
				reader.ReadStartElement("ManagerInfoList" );
				// Reading stops at the first Manager element that cannot be read or decoded,
				// because FromString returns null for bad text and AddManager then throws through
				// OnValidate.
				while(true)
				{
					try 
					{
						r.AddManager( ManagerProperties.FromString(  reader.ReadElementString( "Manager" ) )) ;
					}
					catch
					{
						break ;
					}
				}
				reader.ReadEndElement();
				reader.Close();
				return r ;	
			}
			catch
			{
				// Any other failure, including a missing start or end element, gives an empty
				// collection instead of an exception.
				return new ManagerCollection() ; 
			}
		}
	}
}
