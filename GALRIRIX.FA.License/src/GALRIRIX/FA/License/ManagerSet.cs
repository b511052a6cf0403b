/*
 * A collection of ManagerProperties entries built on CollectionBase, with lookup and
 * replace-or-append by RegistrarName and a round trip to XML text. ToString writes an "ms" element
 * with one "mp" child per entry holding that entry's own text, and FromString reads the same
 * layout back through ManagerProperties.FromString. The On* overrides reject any object that is
 * not a ManagerProperties.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;


namespace GALRIRIX.FA.License
{
	internal class ManagerSet : System.Collections.CollectionBase
	{
        public ManagerProperties this[int index]
		{
			get 
			{ 
                return (ManagerProperties)List[index]; 
            }
			set
			{
                List[index]=value;
			}
        }

        /// <summary>
        /// The getter compares names after trimming both sides and returns null if none match. The
        /// setter compares names untrimmed, replaces the first match in place, or otherwise appends
        /// the value.
        /// </summary>
        public ManagerProperties this[string Name]
		{
			get
			{
                foreach(ManagerProperties g in List)
                {
                    if(g.RegistrarName.Trim()==Name.Trim())
                        return g;
                }
                return null;
			}
			set 
			{
                if(value==null)
                    throw new System.NullReferenceException();
                for(int i=0;i<= List.Count-1;i++)
                    if(((ManagerProperties)List[i]).RegistrarName==value.RegistrarName)
                    {
                        List[i]=value;
                        return;
                    }
                List.Add(value);
			}
		}

        public int Add(ManagerProperties item)
        {
			return List.Add(item);
		}

        public int IndexOf(ManagerProperties Value)
        {
			return List.IndexOf(Value);
		}

        public void Insert(int index,ManagerProperties Value)
		{
			List.Insert(index, Value);
		}

        public void Remove(ManagerProperties Value)
		{
			List.Remove(Value);
		}

		/// <summary>
		/// Matches RegistrarName exactly, without the trimming done by the name indexer's getter.
		/// </summary>
		public bool Contains(string Name)
		{
			foreach(object o in List)
			{
                if(((ManagerProperties)o).RegistrarName==Name)
                    return true;
			}
			return false;
		}
		// Additional validation:
        protected override void OnInsert(int index, Object Value)
		{
            if (!(Value is ManagerProperties))
                throw new ArgumentException(
                    "value must be of type ManagerProperties.", "value");
		}
		// Additional validation:
        protected override void OnRemove(int index, Object Value)
		{
            if (!(Value is ManagerProperties))
                throw new ArgumentException(
                    "value must be of type ManagerProperties.", "value");
		}
		// Additional validation:
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
            if (!(newValue is ManagerProperties))
                throw new ArgumentException(
                    "newValue must be of type ManagerProperties.", "newValue");
		}
		// Additional validation:
        protected override void OnValidate(Object Value)
		{
            if (!(Value is ManagerProperties))
                throw new ArgumentException(
                    "value must be of type ManagerProperties.");
		}
		public  override string ToString()
		{
			try
			{
				StringWriter sr=new StringWriter();
				XmlTextWriter xmlw=new XmlTextWriter(sr);
				xmlw.WriteStartElement("ms");
                foreach(ManagerProperties pr in List)
				{
					// Each entry's text is written as element content, so the writer escapes any
					// markup it contains.
					xmlw.WriteElementString("mp",pr.ToString());
				}
				xmlw.WriteEndElement();
				xmlw.Close();
				return sr.ToString();
			}
			catch(Exception ex)
			{
				// On failure the error is shown to the user and an empty string is returned rather
				// than thrown.
				GALRIRIX.Common.Alert.ShowErrorBox(ex);
				return string.Empty;
			}
		}

        public static ManagerSet FromString(string s)
		{
			try
			{
                ManagerSet ms=new ManagerSet();
				XmlTextReader xmlr=new XmlTextReader(s,XmlNodeType.Element,null);
				xmlr.DtdProcessing=DtdProcessing.Prohibit;
				xmlr.ReadStartElement("ms");
				// Reads "mp" elements until reading or parsing one throws, normally at the closing
				// "ms" tag. Any such failure ends the loop silently and keeps the entries already
				// read.
				while (true)
				{
					try
					{
                        ms.Add(ManagerProperties.FromString(xmlr.ReadElementString("mp")));
						 
					}
					catch
					{
						break;
					}
				}
				xmlr.ReadEndElement();
				xmlr.Close();
				return ms;
			}
			catch
			{
                // Any failure outside the loop, such as a missing "ms" root, yields an empty set
                // and drops entries read so far.
                return new ManagerSet();
			}
		}
	}
}
