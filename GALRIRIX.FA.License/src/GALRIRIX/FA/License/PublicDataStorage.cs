/*
 * Builds the paths of the licence data files. Three fixed file names sit in one subfolder of the
 * folder named by the CommonProgramFiles environment variable, and an older location lies beside
 * the assembly of LicenseStorage.
 */
using System;
using System.IO ;

namespace GALRIRIX.FA.License
{
	public class PublicDataStorage
	{
		private const string FILE_NAME = "info.txt";
		private const string FILE_NAME_LICENSE = "info.dat";
		private const string FILE_NAME_CONTRACT = "contract.txt";

		public static string StorageFileName
		{
			get {return  Path.Combine(   Path.Combine( Environment.GetEnvironmentVariable("CommonProgramFiles") , "Galririx"),  FILE_NAME ) ;  }

		}

		public static string StorageFileNameLicense
		{
			get {return  Path.Combine(   Path.Combine( Environment.GetEnvironmentVariable("CommonProgramFiles") , "Galririx"),  FILE_NAME_LICENSE  ) ;  }
		}

		public static string StorageFileNameContract
		{
			get {return  Path.Combine(   Path.Combine( Environment.GetEnvironmentVariable("CommonProgramFiles") , "Galririx"),  FILE_NAME_CONTRACT  ) ;  }
			
		}

		public static string StorageFileNameOld
		{
			// The older location is FILE_NAME in the directory of the assembly that defines
			// LicenseStorage.
			get { return Path.Combine (  System.IO.Path.GetDirectoryName(  typeof ( App.LicenseStorage).Assembly.Location ), FILE_NAME );    }  
		}

		public static string StorageDirectoryUpdate
		{
			get 
			{
				// Only this getter creates the folder when it is missing; the file-name getters
				// build paths without checking that the folder exists.
				string 	m =Path.Combine(  Environment.GetEnvironmentVariable("CommonProgramFiles") , "Galririx" );
				if (! Directory.Exists( m ))
					Directory.CreateDirectory(m);
				return m;
			}
		}
	}
}
