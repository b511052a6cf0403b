/*
 * Decrypts a byte array with the algorithm chosen at construction and an initialization vector set
 * beforehand through the write-only IV property. Decrypt passes that vector and the caller's key
 * to a DecryptTransformer to get a transform. It pipes the data through a write-mode CryptoStream
 * into a memory buffer and returns the buffer's bytes. IV must be set before Decrypt is called,
 * because it is handed to the transformer on every call.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace GALRIRIX.License
{
    /// <summary>
    /// Class for decryption the remote license manager messages.
    /// </summary>
    internal class Decryptor
    {
        // DES transformer object that will do the decryption.
        private DecryptTransformer transformer;
        // Initialization vector.
        private byte[] initVec;


        /// <summary>
        /// Creates the decryptor with defined desired algorithm.
        /// </summary>
        /// <param name="algId">
        /// Algorithm to use for the decryption.
        /// </param>
        /// <remarks>
        /// See <see cref="EncryptionAlgorithm"/> for more details.
        /// </remarks>
        public Decryptor(EncryptionAlgorithm algId)
        {
            transformer = new DecryptTransformer(algId);
        }

        /// <summary>
        /// Gets or sets the Initialization Vector.
        /// </summary>
        /// <value>
        /// Initialization vector.
        /// </value>
        public byte[] IV
        {
            set
            {
                initVec = value;
            }
        }

        /// <summary>
        /// Decrypts the array bytesData using the key bytesKey.
        /// </summary>
        /// <param name="bytesData">
        /// Array of bytes to decrypt.
        /// </param>
        /// <param name="bytesKey">
        /// 192 bit array with encryption key.
        /// </param>
        /// <returns>
        /// Decrypted array of bytes.
        /// </returns>
        /// <remarks>
        /// The method doesn't check whether the key has 192 bits length.
        /// Description of the Initialization vector and the encryption
        /// algorithm - <see cref="Decryptor.IV" />
        /// </remarks>
        public byte[] Decrypt(byte[] bytesData, byte[] bytesKey)
        {
            MemoryStream memStream = new MemoryStream();
            // The vector is re-applied on each call, so a new IV takes effect on the next Decrypt;
            // if IV was never set, null is passed on.
            transformer.IV = initVec;
            ICryptoTransform ct = transformer.GetCryptoServiceProvider(bytesKey);
            CryptoStream crStream = new CryptoStream(memStream, ct, CryptoStreamMode.Write);

            try
            {
                crStream.Write(bytesData, 0, bytesData.Length);
            }
            catch (Exception ex)
            {
                // Write failures are rethrown as a plain Exception that carries only the inner
                // message, so callers see neither the original exception type nor its stack.
                throw new Exception("Error while writing encrypted data to the stream: \\n" +
                  ex.Message);
            }

            // FlushFinalBlock processes the last block; without it the end of the plain text would
            // be missing from memStream. Errors from a wrong key or IV can surface here, outside
            // the try above, and reach the caller unwrapped.
            crStream.FlushFinalBlock();
            crStream.Close();

            // ToArray still returns the contents after the CryptoStream has closed the underlying
            // MemoryStream.
            byte[] block = memStream.ToArray();

            return block;            
        }
    }
}
