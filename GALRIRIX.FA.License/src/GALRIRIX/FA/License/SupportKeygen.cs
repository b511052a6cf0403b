/*
 * Derives a 10-digit support key from an init date, year and month through CRC-32, and formats
 * keys into dashed groups.
 */
using System;
using System.Text ;
using ICSharpCode.SharpZipLib.Checksum ;

namespace GALRIRIX.FA.License
{
	public static class SupportKeygen
	{
		public static string Create( System.DateTime  initDate , int year, int month)
		{
			// month and year are inserted unpadded, so month 3 appears as "3"; ApplySupportKey
			// passes two-digit years.
			string t = String.Format("{0:00}.{1:00}.{2:0000} {3:00}:{4:00}:{5:00}    FLOW{6} b5080f3b {7}47390067 2bc7593a", initDate.Day, initDate.Month, initDate.Year,
				 initDate.Hour, initDate.Minute, initDate.Second, month.ToString(), year.ToString() ) ; 
			Crc32 c = new Crc32() ;
			c.Update( Encoding.Default.GetBytes(t)  ) ;
			// The CRC value has at most 10 decimal digits, and padding keeps leading zeros.
			return c.Value.ToString().PadLeft(10, '0');
		}

		public static string Format( string key)
		{
			// Splits the key into 3, 3 and 4 characters, so "0123456789" becomes "012-345-6789"; a
			// key shorter than 10 characters throws.
			return string.Format("{0}-{1}-{2}", key.Substring(0, 3), key.Substring(3, 3), key.Substring(6, 4)) ;
		}
	}
}
