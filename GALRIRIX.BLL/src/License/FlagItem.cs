using System;
using System.Xml.Serialization;
using System.Management;
namespace GALRIRIX.License
{
    
    /// <summary>
    /// This class implements the FlagItem class. It provides Name/Value pairs. The values are
    /// converted depending on the request for which data type.
    /// <para>
    /// The strategy behind the item is to generically provide storage for a lot of requirements.
    /// I do not think that I can have a posthoc of every type of data that a license "might" need,
    /// therefore, I go with a string with conversion depending on what the programmer thinks it should be.
    /// A conversion failure returns a default value for the requested type.
    /// </para>
    /// <para>
    /// for example, you might want to define productName:myProduct as a string and use it ...
    /// ...as a string in the form <code>string productName = myFlag.AsString;</code>. Or you might have a test of true or false login as ...
    /// <code>bool isLogin = myFlag.AsBoolean;</code>
    /// </para>
    /// <para>You may have somewhere that stores a serial number as an integer:  serialNumber:1234 ...
    /// <code>int mySerial = myFlag.AsInteger;</code>
    /// </para>
    /// <para>as a double, you might have an estimated time: estTime:1234.56 ... <code>double estTime =myFlag.AsDouble;</code>
    /// </para>
    /// <para>and there are date times (see .AsDateTime) stored in the format yyyyMMdd HH:mm:ss ... <code>DateTime estDateTime= myFlag.AsDateTime.</code>
    /// </para>
    /// </summary>
    public class FlagItem
    {
        private string _Name;
        private string _Value;

        /// <summary>
        /// generic default ctor
        /// </summary>
        public FlagItem()
        {
            // XmlSerializer needs this parameterless constructor; empty text reads as false, 0,
            // 0.0 and the current time.
            _Name = string.Empty;
            _Value = string.Empty;
        }
        /// <summary>
        /// convenience ctor for string value type
        /// </summary>
        /// <param name="AName"></param>
        /// <param name="AValue"></param>
        public FlagItem(string AName, string AValue)
        {
            _Name = string.Empty;
            _Value = string.Empty;
            _Name = AName;
            this.AsString = AValue;
        }
        /// <summary>
        /// convenience ctor for bool value type
        /// </summary>
        /// <param name="AName"></param>
        /// <param name="AValue"></param>
        public FlagItem(string AName, bool AValue)
        {
            _Name = string.Empty;
            _Value = string.Empty;
            _Name = AName;
            this.AsBoolean = AValue;
        }
        /// <summary>
        /// convenience ctor for int value type
        /// </summary>
        /// <param name="AName"></param>
        /// <param name="AValue"></param>
        public FlagItem(string AName, int AValue)
        {
            _Name = string.Empty;
            _Value = string.Empty;
            _Name = AName;
            this.AsInteger = AValue;
        }
        /// <summary>
        /// convenience ctor for double value type
        /// </summary>
        /// <param name="AName"></param>
        /// <param name="AValue"></param>
        public FlagItem(string AName, double AValue)
        {
            _Name = string.Empty;
            _Value = string.Empty;
            _Name = AName;
            this.AsDouble = AValue;
        }
        /// <summary>
        /// convenience ctor for datetime value type
        /// </summary>
        /// <param name="AName"></param>
        /// <param name="AValue"></param>
        public FlagItem(string AName, DateTime AValue)
        {
            _Name = string.Empty;
            _Value = string.Empty;
            _Name = AName;
            this.AsDateTime = AValue;
        }

        /// <summary>
        /// get or set the item name
        /// </summary>
        public string Name //name of the data item (flag)
        {
            set { _Name = value; }
            get { return _Name; }
        }
        /// <summary>
        /// Returns the value as a string
        /// </summary>
        public string AsString //return value as strng - no conversion (NOP)
        {
            // Only this and Name reach XML, because the typed views are marked XmlIgnore; every
            // typed setter writes into this same text.
            set { _Value = value; }
            get { return _Value; }
        }
        /// <summary>
        /// returns the item value converted to boolean
        /// </summary>
        [XmlIgnore()]
        public bool AsBoolean
        {
            get
            {
                bool returnMe;
                try
                {
                    returnMe = bool.Parse(this._Value);
                }
                catch (Exception ex)
                {
                    // Matching ignores case and surrounding spaces; anything but "true" or
                    // "false", null included, reads as false.
                    returnMe = false;
                }
                return returnMe;
            }
            // Stores "True" or "False", which the getter parses back.
            set { _Value = value.ToString(); }
        }
        /// <summary>
        /// Returns the value as an integer
        /// </summary>
        [XmlIgnore]
        public int AsInteger
        {
            get
            {
                int returnMe;
                try
                {
                    returnMe = int.Parse(this._Value);
                }
                catch (Exception ex)
                {
                    // Non-numeric text, decimals such as "12.5", values outside the Int32 range
                    // and null all yield 0, the same as a stored "0".
                    returnMe = 0;
                }
                return returnMe;
            }
            set { _Value = value.ToString(); }
        }
        /// <summary>
        /// returns the item value converted to double
        /// </summary>
        [XmlIgnore]
        public double AsDouble
        {
            get
            {
                double returnMe;
                try
                {
                    // Parsing uses the current culture, as does the setter, so text written under
                    // one decimal separator may fail or be misread under another.
                    returnMe = double.Parse(this._Value);
                }
                catch (Exception ex)
                {
                    returnMe = 0.0;
                }
                return returnMe;
            }
            set { this._Value = value.ToString(); }
        }
        /// <summary>
        /// returns the item value to a datetime in PARSEABLE format
        /// </summary>
        [XmlIgnore]
        public DateTime AsDateTime
        {
            get
            {
                DateTime returnMe;
                try
                {
                    // The pattern must stay identical to the one in the setter; a null provider
                    // means the current culture supplies the separators and calendar.
                    returnMe = DateTime.ParseExact(_Value, "yyyyMMdd HH:mm:ss", null);
                }
                catch (Exception error)
                {
                    // Any parse failure, including a null value, yields the current time, so
                    // repeated reads of a bad value give different results that look like a real
                    // stored time.
                    returnMe = DateTime.Now;
                }
                return returnMe;
            }
            // Milliseconds and DateTimeKind are not stored, so a value read back can differ from
            // the one written by under a second and has Kind Unspecified.
            set { _Value = value.ToString("yyyyMMdd HH:mm:ss"); }
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The line break is always CRLF, whatever the platform.
            sb.Append("Name:   ").Append(_Name).Append("\r\n");
            sb.Append("Value: ").Append(_Value);

            return sb.ToString();

        }
    }
}
