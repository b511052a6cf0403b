/*
 * Turns a PEM-wrapped public key into an RSACryptoServiceProvider in two steps. The string
 * overload strips the markers BR() and Br() and Base64-decodes the body. The byte overload then
 * walks the bytes by hand to take out the modulus and exponent. Each step returns null rather than
 * throwing on input it doesn't accept, and FromPem stops at the first null. Only the fixed layout
 * the reader expects is accepted.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App
{
    internal class RsaKeyParser
    {
        private const String pempubheader = "-----BEGIN PUBLIC KEY-----";
        private const String pempubfooter = "-----END PUBLIC KEY-----";

        public static RSACryptoServiceProvider FromPem(String x509key)
        {
            // A null argument throws at Trim; every other failure comes back as null.
            byte[] outchar = DecodeX509PublicKey2(x509key.Trim());

            return outchar == null ? null : DecodeX509PublicKey2(outchar);
        }

        private static byte[] DecodeX509PublicKey2(String x509key)
        {
            var s = x509key.Trim();
            // Both markers must frame the trimmed text exactly, so any text before or after them
            // fails.
            if (!s.StartsWith(Resources.ResourceMessages.BR()) || !s.EndsWith(Resources.ResourceMessages.Br()))
            {
                return null;
            }

            var sb = new StringBuilder(s);
            sb.Replace(Resources.ResourceMessages.BR(), Resources.ResourceMessages.p());
            sb.Replace(Resources.ResourceMessages.Br(), Resources.ResourceMessages.p());

            byte[] outchar;
            var str1 = sb.ToString().Trim();
            try
            {
                // Convert.FromBase64String ignores whitespace such as the line breaks left in the
                // body; any other invalid character gives null.
                outchar = Convert.FromBase64String(str1);
            }
            catch (FormatException)
            {
                return null;
            }

            return outchar;
        }

        private static byte[] oidseqpubkey = new byte[] { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };  // <SEQUENCE(2 elem)> OBJECT(1.2.840.113549.1.1.1) NULL 

        private static RSACryptoServiceProvider DecodeX509PublicKey2(byte[] x509key)
        {
            using (var ms = new MemoryStream(x509key))
            {
                using (var binr = new BinaryReader(ms))
                {
                    try
                    {
                        byte bt;
                        // ReadUInt16 reads little-endian, so each two-byte value compared here
                        // holds the stream bytes in reverse order. The two accepted forms are
                        // followed by one or two length bytes, which are skipped without checking.
                        ushort twobytes = binr.ReadUInt16();
                        switch (twobytes)
                        {
                            case 0x8130:
                                binr.ReadByte();
                                break;
                            case 0x8230:
                                binr.ReadInt16();
                                break;
                            default:
                                return null;
                        }

                        // The next 15 bytes must equal oidseqpubkey exactly.
                        if (!Compare(binr.ReadBytes(15), oidseqpubkey)) return null;

                        twobytes = binr.ReadUInt16();
                        if (twobytes == 0x8103)
                            binr.ReadByte();
                        else if (twobytes == 0x8203)
                            binr.ReadInt16();
                        else
                            return null;

                        bt = binr.ReadByte();
                        // A zero byte must follow the skipped length bytes.
                        if (bt != 0x00) return null;

                        twobytes = binr.ReadUInt16();
                        if (twobytes == 0x8130) binr.ReadByte();
                        else if (twobytes == 0x8230)
                            binr.ReadInt16();
                        else
                            return null;

                        twobytes = binr.ReadUInt16();
                        byte lowbyte = 0x00;
                        byte highbyte = 0x00;

                        if (twobytes == 0x8102)
                            lowbyte = binr.ReadByte();
                        else if (twobytes == 0x8202)
                        {
                            highbyte = binr.ReadByte();
                            lowbyte = binr.ReadByte();
                        }
                        else
                            return null;
                        // The modulus length comes from one byte or two, high byte first in the
                        // stream; for example, bytes 0x01 0x01 give 257.
                        int modsize = BitConverter.ToInt32(new byte[] { lowbyte, highbyte, 0x00, 0x00 }, 0);

                        // пропустить нулевой байт, если отрицательная
                        byte firstbyte = binr.ReadByte();
                        binr.BaseStream.Seek(-1, SeekOrigin.Current);
                        if (firstbyte == 0x00)
                        {
                            binr.ReadByte();
                            modsize -= 1;
                        }

                        byte[] modulus = binr.ReadBytes(modsize);

                        if (binr.ReadByte() != 0x02) return null;
                        // The exponent length is a single byte. ReadBytes returns fewer bytes at
                        // the end of the stream rather than throwing.
                        int expbytes = binr.ReadByte();
                        byte[] exponent = binr.ReadBytes(expbytes);

                        var rsa = new RSACryptoServiceProvider();
                        var rsaKeyInfo = new RSAParameters
                        {
                            Modulus = modulus,
                            Exponent = exponent
                        };
                        rsa.ImportParameters(rsaKeyInfo);
                        return rsa;
                    }
                    catch (Exception)
                    {
                        // A read past the end or a rejected key import is caught and reported as
                        // null, the same as a layout mismatch.
                        return null;
                    }
                }
            }
        }

        private static bool Compare(byte[] array1, byte[] array2)
        {
            // ReadBytes can return fewer than 15 bytes near the end of the data, and this length
            // check turns that into false.
            if (array1.Length != array2.Length) return false;
            int i = 0;
            foreach (byte c in array1)
            {
                if (c != array2[i]) return false;
                i++;
            }
            return true;
        }
    }
}
