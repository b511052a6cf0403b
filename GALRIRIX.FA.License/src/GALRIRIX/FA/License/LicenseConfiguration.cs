/*
 * Exposes a fixed license-server address as a static read-only property.
 */
using System.Security.Cryptography;
using GALRIRIX.Common;
using System.Management;
using GALRIRIX.Common.DataMap;

namespace GALRIRIX.FA.License
{
	public class LicenseConfiguration
	{
		public static string ServerLicenseUrl { get { return "https://updates.license-server.example"; } }
	}
}
