/*
 * Builds and reads the encrypted packages exchanged between a customer installation and the
 * developer, and carries the crypto and flag helpers they rely on. CreateCustomerPackage writes an
 * XML request holding machine info and registration requests, then TripleDES-encrypts it and
 * Base64-encodes it. ParseDeveloperPackage decrypts the developer's reply into a linked chain of
 * LicenceResponse items, and re-protects each DevPkg with StrongEncrypt for local storage.
 * ValidateDeveloperPackage later undoes both layers and checks the stored package against this
 * machine and the registrar. CipherEncryptor and CipherDecryptor wrap factories that build CBC
 * transforms per algorithm, while FlagItem and FlagSet hold named string values serialized as
 * Base64 XML.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using GALRIRIX.Common;
using App;

namespace GALRIRIX.FA.License
{
	public class DeveloperSink
	{
		/// <summary>
		/// One shared context serves every static call; here it only supplies MachineInfo objects,
		/// both for the customer package and for validation.
		/// </summary>
		private static LicenseContextBase _licenseContext = new LicenseContext();
		/// <summary>
		/// Key and IV strings are turned into bytes with UTF-8 before use, so their byte lengths
		/// must suit TripleDES (16 or 24 key bytes, an 8-byte IV) or transform creation throws. The
		/// Customer pair encrypts outgoing packages and the Developer pair decrypts incoming ones.
		/// </summary>
		protected static string CustomerKey { get { return "CUSTOMER_KEY_PLACEHOLDER"; } }
		protected static string CustomerIV  { get { return "CUST_IV0"; } }
		protected static string DeveloperKey { get { return "DEVELOPERKEY_PLACEHOLDER"; } }
		protected static string DeveloperIV  { get { return "DEV_IV00"; } }
		/// <summary>
		/// Entropy passed to DataProtectionHelper by StrongEncrypt and StrongDecrypt on the Windows
		/// versions that take that branch.
		/// </summary>
		protected static string AdditionalEntropy { get { return "ENTROPY_PLACEHOLDER"; } }
		/// <summary>
		/// Key and IV used by StrongEncrypt and StrongDecrypt on every other Windows version.
		/// </summary>
		protected static string EntropyKey { get { return "ENTROPY_KEY_PLACEHOLDER0"; } }
		protected static string EntropyIV { get { return "ENTR_IV0"; } }

		// Customer -> Developer version
		protected static int RequestVersion {   get { return 8;  } }


		/// <summary>
		/// Wraps a single ManagerProperties in a one-item list, so the package carries
		/// RegistrationRequests Count="1".
		/// </summary>
		internal static string BuildManagerPackage(ManagerProperties mp, ProductConfiguration config)
		{
			ArrayList list = new ArrayList();
			list.Add(mp);
			return CreateCustomerPackage(list, config);
		}

		/// <summary>
		/// Every item in list must be a ManagerProperties, because the foreach casts each one and
		/// throws InvalidCastException otherwise. An empty list yields Count="0" with no Request
		/// elements. The result is the Base64 text of the TripleDES-CBC ciphertext of the UTF-8
		/// XML.
		/// </summary>
		public static string CreateCustomerPackage(ArrayList list, ProductConfiguration config)
		{
			using(StringWriter tempStr = new StringWriter())
			{
				using(XmlTextWriter xt = new XmlTextWriter(tempStr)) 
				{
					xt.WriteStartElement("CustomerPackage");

					// RequestVersion is fixed at 8 and tells the developer side which request
					// layout to expect.
					xt.WriteElementString("RequestVersion",	 RequestVersion.ToString());
					xt.WriteElementString("ProductCode",  config.ProductCode);
					xt.WriteElementString("ProductName",  config.ProductName);
	
					// Write MachineInfo
					xt.WriteStartElement("MachineInfo");
						_licenseContext.GetMachineInfo(2);
						// The level-2 machine info text is written unescaped, so it becomes part
						// of the XML markup exactly as it is.
						xt.WriteRaw(_licenseContext.GetMachineInfo(2).ToString());
					xt.WriteEndElement();

					// Write all the requests
					xt.WriteStartElement("RegistrationRequests");
						// Count lets the reader size its loop before it reads the Request
						// children.
						xt.WriteAttributeString("Count", list.Count.ToString());
						foreach(ManagerProperties requestMP in list)
						{
							// WriteElementString escapes the ManagerProperties text, so any markup
							// in it stays character data.
							xt.WriteElementString("Request", requestMP.ToString());
						}
					xt.WriteEndElement();	// RegistrationRequests

					xt.WriteEndElement(); // CustomerPackage

					// Closing the writer flushes its buffered output into tempStr; reading tempStr
					// before this point could return an incomplete document.
					xt.Close();

					// The algorithm is TripleDES in CBC mode, as EncryptorFactory sets it up. The
					// IV must be assigned before Encrypt, which hands it to the factory.
					CipherEncryptor rijndaelCBC = new CipherEncryptor(CipherAlgorithm.TripleDes);
					rijndaelCBC.IV =  System.Text.Encoding.UTF8.GetBytes(CustomerIV);

					return  Convert.ToBase64String(rijndaelCBC.Encrypt(System.Text.Encoding.UTF8.GetBytes(tempStr.ToString()), System.Text.Encoding.UTF8.GetBytes(CustomerKey)));
				}
			}
		}


		/// <summary>
		/// Reverses the developer's encryption: Base64-decode, TripleDES-CBC decrypt with the
		/// Developer key and IV, then UTF-8 decode to the XML text. Malformed Base64 throws
		/// FormatException, and a wrong key or corrupt data makes Decrypt throw.
		/// </summary>
		public static string DecryptDeveloperPackage(string CipherText)
		{
			CipherDecryptor objRijndaelCBC = new CipherDecryptor(CipherAlgorithm.TripleDes);
			objRijndaelCBC.IV =  System.Text.Encoding.UTF8.GetBytes( DeveloperIV);
			byte[]  result = objRijndaelCBC.Decrypt(Convert.FromBase64String( CipherText), 
													System.Text.Encoding.UTF8.GetBytes(DeveloperKey));
			return System.Text.Encoding.UTF8.GetString(result);
		}




		/// <summary>
		/// Transforms an encrypted response package from the developer into list of responses
		/// </summary>
		/// <param name="CipherText"></param>
		/// <returns></returns>
		public static LicenceResponse ParseDeveloperPackage(string CipherText)
		{
			// firstResponse is the head of the returned chain; later responses hang off NextItem.
			LicenceResponse firstResponse = new LicenceResponse();
			// Only a cursor while the chain is built; its first object is replaced before it is
			// ever filled.
			LicenceResponse currentResponse = new LicenceResponse();

			bool hasContractNumber = false;

			// A first pass over a separately decrypted copy is needed because ContractNumber is
			// optional, and the strictly sequential reads below must know in advance whether to
			// consume it. The check is a plain substring search of the root's inner XML, so the
			// text ContractNumber anywhere inside counts as present.
			XmlTextReader testr = new XmlTextReader(DecryptDeveloperPackage(CipherText), XmlNodeType.Element, null);
			if(testr.Read()) 
			{
				hasContractNumber = !(testr.ReadInnerXml().IndexOf("ContractNumber") == -1);
			}

			// reparse it
			XmlTextReader tr = new XmlTextReader(DecryptDeveloperPackage(CipherText), XmlNodeType.Element, null);

			// From here on, reads are positional. Each ReadStartElement or ReadElementString
			// expects the named element next and throws XmlException otherwise, so element order
			// in the package must match this sequence.
			tr.ReadStartElement("DeveloperPackage");

			// The RequestVersion element's value becomes ResponseVersion and selects the layout
			// below. A value of 2 means a single response, 3 or more means a counted list, and
			// anything lower reads no further data.
			int responseVersion = int.Parse(tr.ReadElementString("RequestVersion"));
			firstResponse.ResponseVersion = responseVersion;

			if(hasContractNumber)
			{
				string contractNumber = tr.ReadElementString("ContractNumber");
				firstResponse.ContractNumber = contractNumber;
			}

			// In this layout RegistrarName is Base64 of UTF-8 text. DevPkg is kept in
			// StrongEncrypt form, which ValidateDeveloperPackage later reverses with
			// StrongDecrypt.
			if(firstResponse.ResponseVersion == 2)
			{
				firstResponse.RegistrarName = Encoding.UTF8.GetString(Convert.FromBase64String(tr.ReadElementString("RegistrarName")));
				firstResponse.DevPkg = StrongEncrypt(tr.ReadElementString("DevPkg"));
				tr.ReadStartElement("Dates");
				// Local serialization mode converts both dates to local time.
				firstResponse.InitDate = XmlConvert.ToDateTime(tr.ReadElementString("Init"), XmlDateTimeSerializationMode.Local);
				firstResponse.KeyDate = XmlConvert.ToDateTime(tr.ReadElementString("Key"), XmlDateTimeSerializationMode.Local);
				tr.ReadEndElement();
			}
			else if(firstResponse.ResponseVersion >= 3)
			{
				// loop thru multiple ManagerResponses
				if(tr.Name == "ManagerResponses")
				{
					// The Count attribute sets how many response blocks follow; a Count that is
					// not an integer makes int.Parse throw.
					tr.MoveToAttribute("Count");
					tr.ReadAttributeValue();
					int cnt = int.Parse(tr.Value);
					// Moves the reader back from the attribute to the element, so that
					// ReadStartElement can consume it.
					tr.MoveToElement();

					tr.ReadStartElement("ManagerResponses");

					// first response is already allocated
					bool first = true;

					// Example: with Count="3" the loop runs three times. The first pass fills
					// firstResponse itself and the next two append new items, giving first ->
					// second -> third through NextItem. A Count of 0 or less reads no blocks.
					for (; cnt > 0; cnt--)
					{
						if(first)
						{
							currentResponse = firstResponse;
							first = false;
						}
						else
						{
							LicenceResponse nextResponse = new LicenceResponse();
							currentResponse.NextItem = nextResponse;
							currentResponse = currentResponse.NextItem;
						}

						// Every item carries the package-wide version read from the header.
						currentResponse.ResponseVersion = responseVersion;
                    
						// Each block is an element named RegistrationRequests with the same fields
						// as the version-2 layout, plus an optional Support date.
						tr.ReadStartElement("RegistrationRequests");
						currentResponse.RegistrarName = Encoding.UTF8.GetString(Convert.FromBase64String(tr.ReadElementString("RegistrarName")));
						currentResponse.DevPkg = StrongEncrypt(tr.ReadElementString("DevPkg"));
						tr.ReadStartElement("Dates");
						currentResponse.InitDate = XmlConvert.ToDateTime(tr.ReadElementString("Init"), XmlDateTimeSerializationMode.Local);
						currentResponse.KeyDate = XmlConvert.ToDateTime(tr.ReadElementString("Key"), XmlDateTimeSerializationMode.Local);
						// A missing or unparsable Support element leaves SupportKeyDate unset
						// instead of failing the whole parse.
						try
						{
								currentResponse.SupportKeyDate = XmlConvert.ToDateTime(tr.ReadElementString("Support"), XmlDateTimeSerializationMode.Local);
						}
						catch{} //used in Version 4

						tr.ReadEndElement();	// Dates

						tr.ReadEndElement();	// ManagerResponse

						// For versions 4 through 7, the request version is set one higher than the
						// response version. For example, response version 6 gives RequestVersion
						// 7, while version 3 or anything above 7 leaves it untouched.
						if(firstResponse.ResponseVersion == 4)
						{
							currentResponse.RequestVersion = 5;
						}
						if(firstResponse.ResponseVersion == 5)
						{
							currentResponse.RequestVersion = 6;
						}
						if(firstResponse.ResponseVersion == 6)
						{
							currentResponse.RequestVersion = 7;
						}
						if(firstResponse.ResponseVersion == 7)
						{
							currentResponse.RequestVersion = 8;
						}
					}
						
					tr.ReadEndElement();	// ManagerResponses
				}
			}

			// Consumes the DeveloperPackage end tag; any unread content before it makes this
			// throw.
			tr.ReadEndElement();	// Developer Package
			
			tr.Close();
			
			// First response, also has head pointer to list
			return firstResponse;
		}



		/// <summary>
		/// Chooses a protection method from SystemUtils.GetWindowsVersion(). For 6, 7 or 8 the
		/// value goes through DataProtectionHelper with the machine store and AdditionalEntropy;
		/// otherwise it goes through TripleDES-CBC with EntropyKey and EntropyIV. Either way the
		/// result is Base64, and StrongDecrypt must take the same branch to recover the text.
		/// </summary>
		public static string StrongEncrypt(string Value)
		{
			if(SystemUtils.GetWindowsVersion()==6 || SystemUtils.GetWindowsVersion()==7 || SystemUtils.GetWindowsVersion()==8) 
			{
				DataProtectionHelper DataProEncrypt = new DataProtectionHelper(DataProtectionHelper.Store.USE_MACHINE_STORE);

				return Convert.ToBase64String(DataProEncrypt.Encrypt(System.Text.Encoding.UTF8.GetBytes(Value),
					System.Text.Encoding.ASCII.GetBytes(AdditionalEntropy)));
			} 
			else
			{
				CipherEncryptor objRijndaelCBC = new CipherEncryptor(CipherAlgorithm.TripleDes);
				objRijndaelCBC.IV =  System.Text.Encoding.UTF8.GetBytes(EntropyIV);
				return Convert.ToBase64String(objRijndaelCBC.Encrypt( System.Text.Encoding.UTF8.GetBytes(Value),  System.Text.Encoding.UTF8.GetBytes(EntropyKey)));
			}
		}

		/// <summary>
		/// Inverse of StrongEncrypt: the same version test picks DataProtectionHelper or TripleDES,
		/// and the recovered bytes are decoded as UTF-8.
		/// </summary>
		public static string StrongDecrypt(string CipherText)
		{
			if(SystemUtils.GetWindowsVersion()==6 || SystemUtils.GetWindowsVersion()==7 || SystemUtils.GetWindowsVersion()==8) 
			{
				DataProtectionHelper DataProEncrypt = new DataProtectionHelper(DataProtectionHelper.Store.USE_MACHINE_STORE);
				return Encoding.UTF8.GetString(DataProEncrypt.Decrypt(Convert.FromBase64String(CipherText),
					 System.Text.Encoding.UTF8.GetBytes(AdditionalEntropy)));
			} 
			else
			{
				CipherDecryptor objRijndaelCBC = new CipherDecryptor(CipherAlgorithm.TripleDes);
				objRijndaelCBC.IV =  System.Text.Encoding.UTF8.GetBytes(EntropyIV);
				return System.Text.Encoding.UTF8.GetString( objRijndaelCBC.Decrypt(Convert.FromBase64String(CipherText),  System.Text.Encoding.UTF8.GetBytes(EntropyKey)));
			}
		}


		/// <summary>
		/// Support counts as current through its whole end day, because the comparison is against
		/// today's date at midnight. A SupportKeyDate of today at any time returns true, and one of
		/// yesterday returns false.
		/// </summary>
		public static bool CheckActualSupportVersion(ManagerProperties mp)
		{
			return mp.SupportKeyDate >= DateTime.Now.Date;						 
		}

		/// <summary>
		/// Peels the two layers from a stored DevPkg, first StrongDecrypt and then
		/// DecryptDeveloperPackage, and reads the inner XML in order. It never returns false: any
		/// mismatch or malformed package throws, so true means both checks passed.
		/// </summary>
		public static bool ValidateDeveloperPackage(string DevPkg, ManagerProperties mp, int MachineInfoLevel)
		{
			XmlTextReader tr = new XmlTextReader(DecryptDeveloperPackage(StrongDecrypt(DevPkg)), XmlNodeType.Element, null);
			try 
			{
				// The DevPkg root must come first. ProductName is then read only to advance the
				// reader; its value is not compared.
				tr.ReadStartElement("DevPkg");

				// Read all customer info for verification
				tr.ReadElementString("ProductName");
				// The package holds a Base64 SHA-1 hash of the customer's machine info, not the
				// raw text.
				string machInfo = tr.ReadElementString("MachineInfo");
				SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
					
				// Check hashed machine info (or mach info 3)
					string hashedMachineInfo1 = Convert.ToBase64String(sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_licenseContext.GetMachineInfo(MachineInfoLevel).ToString())));
					// A match against either the requested level or level 3 is accepted, so a
					// package made from level-3 machine info passes whatever MachineInfoLevel the
					// caller gives.
					string hashedMachineInfo2 = Convert.ToBase64String(sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_licenseContext.GetMachineInfo(3).ToString())));
					if( machInfo != hashedMachineInfo1 && machInfo != hashedMachineInfo2)
					{
						throw new Exception("Неверный ключ запроса");
					}
										
					string mgrName = tr.ReadElementString("Request");
					SHA512Managed sha512 = new SHA512Managed();
					// Request holds the Base64 SHA-512 hash of the UTF-8 registrar name, so
					// mp.RegistrarName must match exactly, including case and whitespace.
					if(mgrName != Convert.ToBase64String(sha512.ComputeHash(System.Text.Encoding.UTF8.GetBytes(mp.RegistrarName))))
					{
						throw new Exception("Неверно указано имя регистратора");
					}

				tr.ReadEndElement(); //end DevPkg
			}
			finally
			{
				// The reader is closed even when a check throws.
				tr.Close();
			}

			return true;
		}
	}
}
namespace App {
/// <summary>
/// Encrypts with the algorithm chosen at construction, through EncryptorFactory. IV must be set
/// before Encrypt. After a call, IV and Key hold the values actually used, including any the
/// factory generated.
/// </summary>
internal class CipherEncryptor
{
	/// <summary> Constructor for the class</summary>
	public CipherEncryptor(CipherAlgorithm m)
	{
		this.transformer = new EncryptorFactory(m);
	}

	/// <summary> Property for initialization vector</summary>
	public byte[] IV
	{
		get
		{
			return this.initVec;
		}
		set
		{
			this.initVec = value;
		}
	}

	/// <summary> Property for the encryption key</summary>
	public byte[] Key
	{
		// Null until Encrypt has run at least once.
		get
		{
			return this.encKey;
		}
	}

	/// <summary> Encrypt the plain text using CBC mode</summary>
	public byte[] Encrypt(byte[] p, byte[] k)
	{
		// set the mem stream
		System.IO.MemoryStream memStream = new System.IO.MemoryStream();

		// set the encryptor
		this.transformer.IV = this.initVec;
		// A null k makes the factory keep a random key, which can be read afterwards from Key; a
		// null IV likewise gets a random one.
		System.Security.Cryptography.ICryptoTransform encryptor = this.transformer.CreateEncryptor(k);

		// create cryptostream
		System.Security.Cryptography.CryptoStream encStream = new System.Security.Cryptography.CryptoStream(memStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);

		// encrypt the plain text using cbc
		try 
		{
			// Failures during Write are rewrapped with a resource message prefix, and the original
			// exception survives only as message text.
			encStream.Write(p, 0, p.Length);
		}
		catch(System.Exception ex) 
		{
			throw new System.Exception(Resources.ResourceMessages.CryptoStreamError() + ex.Message);
		}

		// retrieve the new key and the new initvec

		this.encKey = this.transformer.Key;
		// Copying back the factory's key and IV lets callers read generated values and makes later
		// calls on this instance reuse the same IV.
		this.initVec = this.transformer.IV;
			
		// Write all data to the crypto stream and flush it.
		encStream.FlushFinalBlock();

		encStream.Close();
			
		// MemoryStream.ToArray still works after Close, and FlushFinalBlock has already written
		// the final padded block into it.
		return memStream.ToArray();
	}

	/// <summary> Member variables</summary>
	private EncryptorFactory transformer;
	private byte[] initVec;
	private byte[] encKey;
}

/// <summary>
/// Mirror of CipherEncryptor for decryption. The IV is write-only and must be set before Decrypt,
/// and the key is always supplied by the caller.
/// </summary>
internal class CipherDecryptor
{
	/// <summary> Constructor for the class</summary>
	public CipherDecryptor(CipherAlgorithm m)
	{
		this.transformer = new DecryptorFactory(m);
	}

	/// <summary> Property for initialization vector</summary>
	public byte[] IV
	{
		set
		{
			this.initVec = value;
		}
	}

	/// <summary> Decrypt the cipher text using CBC mode</summary>
	public byte[] Decrypt(byte[] p, byte[] k)
	{
		// set the mem stream
		System.IO.MemoryStream memStream = new System.IO.MemoryStream();

		// set the decryptor
		this.transformer.IV = this.initVec;
		// CreateDecryptor2 uses k and the stored IV as given and generates nothing.
		System.Security.Cryptography.ICryptoTransform decryptor = this.transformer.CreateDecryptor2(k);

		// create cryptostream
		System.Security.Cryptography.CryptoStream encStream = new System.Security.Cryptography.CryptoStream(memStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Write);

		// decrypt the cipher text using cbc
		try 
		{
			// Only Write failures are wrapped. Padding is checked in FlushFinalBlock below,
			// outside the try, so a wrong key or corrupt data usually throws from there without
			// the resource prefix.
			encStream.Write(p, 0, p.Length);
		}
		catch(System.Exception ex) 
		{
			throw new System.Exception(Resources.ResourceMessages.CryptoStreamError() + ex.Message);
		}

		// Write all data to the crypto stream and flush it.
		encStream.FlushFinalBlock();
		encStream.Close();
			
		return memStream.ToArray();
	}

	/// <summary> Member variables</summary>
	private DecryptorFactory transformer;
	private byte[] initVec;
}

/// <summary>
/// Builds a CBC encryptor for the algorithm chosen at construction. A null key or IV is replaced by
/// the provider's random one and kept in Key and IV. Supplied values are assigned to the provider,
/// which throws if their size is not legal for the algorithm.
/// </summary>
internal class EncryptorFactory
{
	/// <summary> Constructor for the class</summary>
	public EncryptorFactory(CipherAlgorithm m)
	{
		this.algorithmID = m;
	}

	public byte[] Key
	{
		get
		{
			return this.encKey;
		}
	}

	public byte[] IV
	{
		get
		{
			return this.initVec;
		}
		set
		{
			this.initVec = value;
		}
	}

	public System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key)
	{
		switch(algorithmID) 
		{
			// All four cases follow the same pattern; only the provider type differs.
			case(CipherAlgorithm.Des):
				System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();

				des.Mode = System.Security.Cryptography.CipherMode.CBC;
				
				if(key == null)
				{
					//Generate a key
					this.encKey = des.Key;
				}
				else
				{
					//Use the provided key
					des.Key = key;
					this.encKey = des.Key;
				}

				if(this.initVec == null)
				{
					//generate an initialization vector
					this.initVec = des.IV;
				}
				else
				{
					//Use the provided intialization vector
					des.IV = this.initVec;
				}
						
				//return the encryptor
				return des.CreateEncryptor();

			case(CipherAlgorithm.TripleDes):
				System.Security.Cryptography.TripleDESCryptoServiceProvider tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();

				tdes.Mode = System.Security.Cryptography.CipherMode.CBC;
				
				if(key == null)
				{
					//Generate a key
					this.encKey = tdes.Key;
				}
				else
				{
					//Use the provided key
					tdes.Key = key;
					this.encKey = tdes.Key;
				}

				if(this.initVec == null)
				{
					//generate an initialization vector
					this.initVec = tdes.IV;
				}
				else
				{
					//Use the provided intialization vector
					tdes.IV = this.initVec;
				}
						
				//return the encryptor
				return tdes.CreateEncryptor();

			case(CipherAlgorithm.Rc2):
				System.Security.Cryptography.RC2CryptoServiceProvider rc2 = new System.Security.Cryptography.RC2CryptoServiceProvider();
			
				rc2.Mode = System.Security.Cryptography.CipherMode.CBC;
				
				if(key == null)
				{
					//Generate a key
					this.encKey = rc2.Key;
				}
				else
				{
					//Use the provided key
					rc2.Key = key;
					this.encKey = rc2.Key;
				}

				if(this.initVec == null)
				{
					//generate an initialization vector
					this.initVec = rc2.IV;
				}
				else
				{
					//Use the provided intialization vector
					rc2.IV = this.initVec;
				}
						
				//return the encryptor
				return rc2.CreateEncryptor();
			
			case(CipherAlgorithm.Rijndael):
				System.Security.Cryptography.RijndaelManaged rijn = new System.Security.Cryptography.RijndaelManaged();

				rijn.Mode = System.Security.Cryptography.CipherMode.CBC;
				
				if(key == null)
				{
					//Generate a key
					this.encKey = rijn.Key;
				}
				else
				{
					//Use the provided key
					rijn.Key = key;
					this.encKey = rijn.Key;
				}

				if(this.initVec == null)
				{
					//generate an initialization vector
					this.initVec = rijn.IV;
				}
				else
				{
					//Use the provided intialization vector
					rijn.IV = this.initVec;
				}
						
				//return the encryptor
				return rijn.CreateEncryptor();

			// Any CipherAlgorithm value without a case throws CryptographicException naming that
			// value.
			default:
				throw new System.Security.Cryptography.CryptographicException(Resources.ResourceMessages.AlgorithmPrefix() + algorithmID.ToString() + Resources.ResourceMessages.AlgorithmNotSupported());
		}
	}

	/// <summary> Member variables</summary>
	private CipherAlgorithm algorithmID;
	private byte[] initVec;
	private byte[] encKey;
}

/// <summary>
/// Builds CBC decryptors. Unlike EncryptorFactory it never generates a key or IV, so both must be
/// supplied.
/// </summary>
internal class DecryptorFactory
{
	/// <summary> Constructor for the class</summary>
	public DecryptorFactory(CipherAlgorithm m)
	{
		this.algorithmID = m;
	}

	public byte[] IV
	{
		set
		{
			this.initVec = value;
		}
	}

	public System.Security.Cryptography.ICryptoTransform CreateDecryptor2(byte[] key)
	{
		switch(algorithmID) 
		{
			case(CipherAlgorithm.Des):
				System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();

				des.Mode = System.Security.Cryptography.CipherMode.CBC;
				des.Key = key;
				des.IV = this.initVec;
						
				//return the decryptor
				return des.CreateDecryptor();

			// Key and IV go straight to CreateDecryptor, so the provider's own Key and IV are
			// never used while the Mode set above still applies.
			case(CipherAlgorithm.TripleDes):
				System.Security.Cryptography.TripleDESCryptoServiceProvider tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();

				tdes.Mode = System.Security.Cryptography.CipherMode.CBC;
						
				//return the decryptor
				return tdes.CreateDecryptor(key, this.initVec);

			case(CipherAlgorithm.Rc2):
				System.Security.Cryptography.RC2CryptoServiceProvider rc2 = new System.Security.Cryptography.RC2CryptoServiceProvider();
			
				rc2.Mode = System.Security.Cryptography.CipherMode.CBC;
				
				//return the decryptor
				return rc2.CreateDecryptor(key, this.initVec);
			
			case(CipherAlgorithm.Rijndael):
				System.Security.Cryptography.RijndaelManaged rijn = new System.Security.Cryptography.RijndaelManaged();

				rijn.Mode = System.Security.Cryptography.CipherMode.CBC;
				
				//return the decryptor
				return rijn.CreateDecryptor(key, this.initVec);

			default:
				throw new System.Security.Cryptography.CryptographicException(Resources.ResourceMessages.AlgorithmPrefix() + algorithmID.ToString() + Resources.ResourceMessages.AlgorithmNotSupported());
		}
	}

	/// <summary> Member variables</summary>
	private CipherAlgorithm algorithmID;
	private byte[] initVec;
}
}
namespace GALRIRIX.FA.License
{
	/// <summary>
	/// A named value stored as one string. Typed constructors and properties convert to and from
	/// that string, and the getters fall back to a default instead of throwing when the text does
	/// not parse.
	/// </summary>
	public class FlagItem
	{
		public FlagItem()
		{}
		public FlagItem(string AName, string AValue)
		{
			_Name = AName;
			AsString = AValue;
		}

		public FlagItem(string AName, bool AValue)
		{
			_Name = AName;
			AsBoolean = AValue;
		}

		public FlagItem(string AName, int AValue)
		{
			_Name = AName;
			AsInteger = AValue;
		}

		public FlagItem(string AName, double AValue)
		{
			_Name = AName;
			AsDouble = AValue;
		}

		public FlagItem(string AName, DateTime AValue)
		{
			_Name = AName;
			AsDateTime = AValue;
		}

		#region Properties

		private string _Name = string.Empty;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		private string _Value = string.Empty;
		public string AsString
		{
			get { return _Value; }
			set { _Value = value; }
		}

		/// <summary>
		/// XmlIgnore keeps only Name and AsString in serialized output, so the typed views never
		/// duplicate the value.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool AsBoolean
		{
			get
			{
				try
				{
					// Any text that bool.Parse rejects, such as "yes" or "1", reads as false.
					return bool.Parse(_Value);
				}
				catch
				{
					return false;
				}
			}
			set { _Value = value.ToString(); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public int AsInteger
		{
			get
			{
				try
				{
					// For example, "42" gives 42, while "abc" or a number beyond the int range
					// gives 0.
					return int.Parse(_Value);
				}
				catch
				{
					return 0;
				}
			}
			set { _Value = value.ToString(); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public double AsDouble
		{
			get
			{
				try
				{
					// Both ToString and double.Parse use the current culture, so the round trip
					// holds only within one culture; any parse failure gives 0.
					return double.Parse(_Value);
				}
				catch
				{
					return 0;
				}
			}
			set { _Value = value.ToString(); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public DateTime AsDateTime
		{
			get
			{
				try
				{
					// Expects exactly two-digit day.month, a four-digit year and two-digit
					// hour:minute:second. Any other text yields DateTime.Now, so a bad value reads
					// as the current time.
					return DateTime.ParseExact(_Value, @"dd.MM.yyyy HH:mm:ss", null);
				}
				catch
				{
					return DateTime.Now;
				}
			}
			// Stores whole seconds in the same format the getter parses; fractions of a second are
			// dropped.
			set { _Value = value.ToString(@"dd.MM.yyyy HH:mm:ss"); }
		}
		#endregion

		/// <summary>
		/// Produces a display string with the name and the raw value; the serialized form comes
		/// from FlagSet.ToString instead.
		/// </summary>
		public override string ToString()
		{
			//Create a stringbuilder object.
			System.Text.StringBuilder sb=new System.Text.StringBuilder();

			//Include the name.
			sb.Append(@"<AD  Name=");
			sb.Append(_Name);
			sb.Append(@"  Value=");
			sb.Append(Resources.ResourceMessages.FlagItemSeparator());
			sb.Append(_Value);
			//return the FlagItem in string format
			return sb.ToString();
		}
	}

	/// <summary>
	/// XmlSerializable collection of FlagItem objects.
	/// </summary>
	public class FlagSet : System.Collections.CollectionBase
	{
		public FlagSet(){}

		public FlagItem this[int index]
		{
			//Get a FlagItem by its numeric index (applicable for CollectionBase)
			get { return (FlagItem) List[index]; }
			//Put a FlagItem in the list by its numeric index (applicable for CollectionBase)
			set { List[index] = value; }
		}

		//Indexer property implemented 
		// to get the desired FlagItem 
		// from the collection of FlagItems 
		public FlagItem this[string AName]
		{
			// Returns the first item whose Name matches exactly, or null when none does.
			get
			{
				//Iterate thru the collection of flags to search for
				// the requested one.
				foreach(FlagItem f in List)
				{
					if(f.Name == AName)
						return f;
				}
				return null;
			}
			// Replaces the first item whose name equals value.Name, or appends value when none
			// does. The AName argument itself is not used.
			set
			{
				if(value == null)
					throw new NullReferenceException();

				//Iterate thru the collection of flags to search for
				// the requested one.
				for(int i = 0;i <= List.Count - 1;i++)
				{
					if(((FlagItem) List[i]).Name == value.Name)
					{
						List[i] = value;
						return;
					}
				}
				List.Add(value);
			}
		}

		//Add a FlagItem to the collection
		public int Add(FlagItem item)
		{
			return List.Add(item);
		}

		//Find out the index of a particular object in the collection.
		public int IndexOf(FlagItem Value)
		{
			return List.IndexOf(Value);
		}

		//Insert an FlagItem to the collection at a given index
		public void Insert(int index, FlagItem Value)
		{
			List.Insert(index, Value);
		}

		//Remove an FlagItem from the collection.
		public void Remove(FlagItem Value)
		{
			List.Remove(Value);
		}

		/// <summary>
		/// Uses the same exact-name search as the string indexer.
		/// </summary>
		public bool Contains(string AName)
		{
			//Iterate thru the collection of flags to search for
			// the requested one.
			foreach(FlagItem f in List)
			{
				if(f.Name== AName)
					return true;
			}
			return false;

		}

		//Trigerred when in insertion is successful, 
		//i.e. Add() or allowed accessor called for Items[]
		protected override void OnInsert(int index, Object Value)
		{
			// These hooks reject anything that is not a FlagItem, since CollectionBase.List
			// accepts any object.
			if(!(Value is FlagItem))
			{
				throw new ArgumentException(Resources.ResourceMessages.InvalidItemType(), Resources.ResourceMessages.ItemParameterName());
			}
		}

		protected override void OnRemove(int index, Object Value)
		{
			if(!(Value is FlagItem))
			{
				throw new ArgumentException(Resources.ResourceMessages.InvalidItemType(), Resources.ResourceMessages.ItemParameterName());
			}
		}

		/// <summary>
		/// Overridden method that is called when an item in a FlagSet is being modified.
		/// </summary>
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			if(!(newValue is FlagItem))
			{
				throw new ArgumentException(Resources.ResourceMessages.InvalidNewItemType(), Resources.ResourceMessages.NewItemParameterName());
			}
		}

		protected override void OnValidate(Object Value)
		{
			if(!(Value is FlagItem))
			{
				throw new ArgumentException(Resources.ResourceMessages.InvalidItemType());
			}
		}

		//String representation of the flag set object
		#region ToString
		private log4net.ILog log = log4net.LogManager.GetLogger(typeof(FlagItem));

		/// <summary>
		/// Serializes with XmlSerializer, then Base64-encodes the UTF-8 XML so that it fits in a
		/// single text field. Any failure is logged, and the resource's empty-set text is returned
		/// instead.
		/// </summary>
		public override string ToString()
		{
			//Serialize the current object
			try
			{
				System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(FlagSet));
				System.IO.StringWriter tempWriter = new System.IO.StringWriter();
				try { x.Serialize(tempWriter, this); }
				finally { tempWriter.Close(); }
				//return the Stringstorage of flag object
				return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tempWriter.ToString()));
			}
			catch(Exception e)
			{
				log.Error(Resources.ResourceMessages.SerializationFailed(),e);
				return Resources.ResourceMessages.EmptyFlagSet();
			}
		}

		/// <summary>
		/// Inverse of ToString. Bad Base64, bad XML or a null argument all give a new empty
		/// FlagSet, so a caller cannot tell corrupt input from an empty set.
		/// </summary>
		public static FlagSet FromString(string Storage)
		{
			//Deserialize the object
			try
			{
				System.Xml.Serialization.XmlSerializer x = 
					new System.Xml.Serialization.XmlSerializer(typeof(FlagSet));
				System.IO.StringReader tempReader = new System.IO.StringReader(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(Storage)));
				try 
				{return (FlagSet) x.Deserialize(tempReader);}
				finally
				{tempReader.Close();}
			}
			catch
			{
				return new FlagSet();
			}
		}

		#endregion
	}
}
