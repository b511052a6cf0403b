/*
 * Holds one parsed entry of a developer package; entries chain through NextItem into a singly
 * linked list that ApplyDeveloperPackage walks.
 */
using System;

namespace GALRIRIX.FA.License
{
	public class  LicenceResponse
	{
		public int RequestVersion;
		public int ResponseVersion;
		public string RegistrarName = string.Empty ;
		public DateTime InitDate = DateTime.Today ;
		public DateTime KeyDate = DateTime.Today ;
		public LicenceResponse NextItem = null ;
		private string _DevPkg = string.Empty ;
		public string DevPkg
		{
			get 
			{
				return _DevPkg ;
			}
			set
			{
				_DevPkg = value; 
			}
		}

		public int  ResponseCount 
		{
			get
			{
				// Counts the current node plus every follower, so the result is at least 1; a head
				// with two followers gives 3.
				int i = 1;
				LicenceResponse r = this;
					while( r.NextItem != null)
				{	r = r.NextItem ; i++;}
				return i ;
			}
		}

		public string ContractNumber = string.Empty  ;
		public DateTime SupportKeyDate = DateTime.MinValue ;
	}
}
