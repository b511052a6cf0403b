/*
 * Holds a product's name, version and version type, and exposes the trimmed name, the trimmed
 * version and a code taken from the type through CodeAndDescriptionAttribute. Constructing one
 * also publishes the product name to the shared App.LicenseContext.
 */
using System;
using GALRIRIX.Common.DataMap;

namespace GALRIRIX.FA.License
{
	public class ProductConfiguration
	{
		public ProductConfiguration(String name, String version, object type)
		{
			GALRIRIXProductName = name;
			GALRIRIXProductVersion = version;
			GALRIRIXProductVersionType = type;
			// Must run after the fields are set, because ProductName trims the stored name; a null
			// name throws here.
			App.LicenseContext.ProductCode = this.ProductName;
		}


		private string GALRIRIXProductVersion;
		private object GALRIRIXProductVersionType;
		private string GALRIRIXProductName;

		public string ProductCode	{	get { return GALRIRIXProductVersion.Trim();	}	}
		public string Code			{	get { return CodeAndDescriptionAttribute.GetCode(GALRIRIXProductVersionType); } }
		public string ProductName	{ get { return GALRIRIXProductName.Trim(); } }


		public bool IsSingleLicense
		{
			get { return true; }
		}
	}
}
