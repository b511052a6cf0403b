/*
 * Holds two small helpers: XmlHelper appends a child element to a given parent, and RijndaelCrypto
 * turns a string into Base64 ciphertext and back. Encrypt and Decrypt are exact inverses only
 * because both build their algorithm through GetAlg. That gives them the same key and IV from
 * resources and the algorithm's default mode and padding.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

namespace App
{
    internal class XmlHelper
    {
        #region Методы
        public static void AppendXmlElement(XmlDocument xmlDocument, XmlElement xmlElementRoot, string strKey, string strValue)
        {
            XmlElement nodeElem = xmlDocument.CreateElement(strKey);
            // Assigning InnerXml parses strValue as markup, which becomes child nodes, and
            // malformed markup throws; AppendTextElement escapes the value instead.
            nodeElem.InnerXml = strValue;
            xmlElementRoot.AppendChild(nodeElem);
        }

        public static void AppendTextElement(XmlDocument xmlDocument, XmlElement xmlElementRoot, string strKey, string strValue)
        {
            XmlElement nodeElem = xmlDocument.CreateElement(strKey);
            nodeElem.InnerText = strValue;
            xmlElementRoot.AppendChild(nodeElem);
        }
        #endregion Методы
    }

    internal class RijndaelCrypto
    {
        #region Методы шифрования
        static System.Security.Cryptography.Rijndael GetAlg()
        {
            string key = Resources.ResourceMessages.Bm();
            string iv = Resources.ResourceMessages.BN();
            // получаем объект с поддержкой шифрования Rijndael
            System.Security.Cryptography.Rijndael alg = System.Security.Cryptography.Rijndael.Create();
            // The ASCII bytes of the resource strings must have lengths Rijndael accepts for key
            // and IV, or the setters below throw.
            byte[] bIV = Encoding.ASCII.GetBytes(iv);
            byte[] bKey = Encoding.ASCII.GetBytes(key);

            alg.Key = bKey;
            alg.IV = bIV;
            return (alg);
        }

        public static string Encrypt(string str)
        {
            byte[] tmpba = Encoding.UTF8.GetBytes(str);

            MemoryStream ms = new MemoryStream();
            System.Security.Cryptography.Rijndael alg = GetAlg();

            CryptoStream cs = new CryptoStream(ms,
            alg.CreateEncryptor(alg.Key, alg.IV), CryptoStreamMode.Write);

            cs.Write(tmpba, 0, tmpba.Length);
            // Closing the CryptoStream flushes the final padded block into ms, so reading ms
            // before Close would miss that block.
            cs.Close();
            return (Convert.ToBase64String(ms.ToArray()));
        }

        public static string Decrypt(string str)
        {
            // The input must be valid Base64 produced by Encrypt; otherwise FromBase64String
            // throws, or the padding check in Close does.
            byte[] tmpba = Convert.FromBase64String(str);
            MemoryStream ms = new MemoryStream();
            System.Security.Cryptography.Rijndael alg = GetAlg();

            CryptoStream cs = new CryptoStream(ms,
            alg.CreateDecryptor(alg.Key, alg.IV), CryptoStreamMode.Write);

            cs.Write(tmpba, 0, tmpba.Length);
            cs.Close();
            return (Encoding.UTF8.GetString(ms.ToArray()));
        }
        #endregion Методы шифрования
    }
}
