/*
 * Carries one licence's key date, validity flag and support end date, along with name fields that
 * the constructor sets to empty strings.
 */
using System;

namespace GALRIRIX.FA.License
{
	public class LicenceInfo
	{
		public DateTime KeyDate = new System.DateTime(1900, 1, 1);
		public string LastName ;
		public string MiddleName ;
		public string FirstName ;
		public string RegistrarName ;
		public bool Valid ;
		public string NewLogin = string.Empty ;
		public DateTime	SupportKeyDate = DateTime.MinValue ;

		public LicenceInfo( DateTime AKeyDate, bool AValid, DateTime ASupportKeyDate)
		{
			LastName = string.Empty  ;
			MiddleName = string.Empty ;
			FirstName = string.Empty ;
			RegistrarName = string.Empty ;
			KeyDate = AKeyDate ;
			Valid = AValid ;
			SupportKeyDate = ASupportKeyDate ;
		}

		internal bool IsSupportExpired
		{
			get
			{
				// Only today's date part is compared, so a SupportKeyDate with no time part stays
				// current through that day and counts as expired from the next day.
				return System.DateTime.Compare(System.DateTime.Now.Date, this.SupportKeyDate) > 0;
			}
		}
	}
}
