/*
 * Stores a person's name parts as dictionary entries and converts the whole dictionary to a Base64
 * string and back. ToString flattens the entries into alternating key and value items, serializes
 * that list as XML and encodes its UTF-8 bytes in Base64; FromString reverses each step and
 * rebuilds the entries pair by pair.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Text;
using System.IO;

namespace GALRIRIX.License
{
    [Serializable]
    public class ManagerProperties : DictionaryBase
    {
        public ManagerProperties()
        {
        }

        /// <summary>
        /// A missing key gives an empty string, because Convert.ToString returns empty for a null
        /// object.
        /// </summary>
        public String FirstName
        {
            get
            {
                return Convert.ToString(Dictionary["_FN_"]);
                  
            }
            set { Dictionary["_FN_"] = value; }
        }

        public String LastName
        {
            get 
            {
                return Convert.ToString(Dictionary["_LN_"]);
           
            }
            set { Dictionary["_LN_"] = value; }
        }


        public String MiddleName
        {
            get
            {
                return Convert.ToString(Dictionary["_MN_"]);
            }
            set { Dictionary["_MN_"] = value; }
        }

        /// <summary>
        /// Joins the last, first and middle names with single spaces: L, F and M give "L F M", and
        /// an empty middle name leaves a trailing space. LicenceContext finds managers by this
        /// value.
        /// </summary>
        public String RegistrarName
        {
            get { return String.Format("{0} {1} {2}", LastName, FirstName, MiddleName); }
        }

        public object this [Object Key]
        {
            get { return Dictionary[Key]; }
            set { Dictionary[Key] = value; }
        }

        public void Add(Object Key, Object Value)
        {
            Dictionary.Add(Key, Value);
        }

        public void Remove(Object Key)
        {
            Dictionary.Remove(Key);
        }

        public bool Contains(Object Key)
        {
           return Dictionary.Contains(Key);
        }

        /// <summary>
        /// Values are trimmed as they are written; any failure, such as a null value, gives an
        /// empty string instead of an exception.
        /// </summary>
        public string GetString()
        {
            try
            {
                ArrayList arrayList = new ArrayList();

                foreach (DictionaryEntry entry in Dictionary)
                {
                    arrayList.Add(entry.Key);
                    arrayList.Add(entry.Value.ToString().Trim());
                }

                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ArrayList));

                using(StringWriter writer = new StringWriter())
                {
                    serializer.Serialize(writer, arrayList);
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        public override string ToString()
        {
            string str = GetString();
            if (str != string.Empty)
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns null on any failure: bad Base64, bad XML, an odd item count or a repeated key
        /// all end in the catch.
        /// </summary>
        public static ManagerProperties FromString(string s)
        {
            try
            {
                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ArrayList));

                using (StringReader  reader = new StringReader (Encoding.UTF8.GetString(Convert.FromBase64String(s))))
                {
                    ArrayList arrayList = (ArrayList)serializer.Deserialize(reader);

                    ManagerProperties mngr = new ManagerProperties();

                    for (int i = 0; i < arrayList.Count; i += 2)
                    {
                        mngr.Add(arrayList[i], arrayList[i + 1].ToString().Trim());
                    }
                    return mngr;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
