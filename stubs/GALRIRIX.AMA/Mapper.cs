// Stand-in for GALRIRIX.AMA.Data.BO.FA.Mapper of the companion program's data layer: it turns rows of that
// program's database into FA objects. The program is reported as not installed, so there are no rows to map.
using System;
using GALRIRIX.BLL;

namespace GALRIRIX.AMA.Data.BO.FA
{
	public static class Mapper
	{
		public static CParty CreateDeptor(DeptorDS.DeptorRow deptor)
		{
			throw BOException.NoDatabase();
		}

		public static CFinAnalysis CreateFinAnalysis(CParty party, FinanalizDS.FinanalizRow fin, ManagerProcedureDS.ManagerProcedureRow manproc,
			DeptorDS.DeptorRow deptor, ManagerDS.ManagerRow manager, ContactDS.ContactRow contact, DateTime serverTime)
		{
			throw BOException.NoDatabase();
		}
	}
}
