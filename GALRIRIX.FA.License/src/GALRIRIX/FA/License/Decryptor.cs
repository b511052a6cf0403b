/*
 * Decrypts a byte array by writing it through a CryptoStream built from a DecryptTransformer for
 * the chosen algorithm and collecting the plaintext in memory. The stored IV is copied onto the
 * transformer on each Decrypt call, so set it beforehand.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace GALRIRIX.FA.License
{
	internal class Decryptor
	{
		private DecryptTransformer transformer;
		private byte[] initVec;
		public Decryptor(EncryptionAlgorithm algId)
		{
			transformer=new DecryptTransformer(algId);
		}

		public byte[] IV
		{
			set {initVec=value;}
		}

		public byte[] Decrypt(byte[] bytesData,byte[] bytesKey)
		{
			MemoryStream stream=new MemoryStream();
            transformer.IV= initVec;
			ICryptoTransform trans =transformer.GetCryptoServiceProvider(bytesKey);
			CryptoStream cstream=new CryptoStream(stream,trans, CryptoStreamMode.Write);
			try
			{
				cstream.Write(bytesData,0,bytesData.Length);
			}
			catch (Exception e)
			{
				throw new Exception("Error while writing encrypted data to the stream: \n" +e.Message);
			}
			// FlushFinalBlock processes the last buffered block, so the memory stream holds the
			// full output before ToArray reads it.
			cstream.FlushFinalBlock();
			cstream.Close();
			return stream.ToArray();	
		}
	}
}
