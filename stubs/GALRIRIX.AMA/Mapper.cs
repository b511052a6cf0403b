// Stand-in for GALRIRIX.AMA.Data.BO.FA.Mapper of the companion program's data layer (see Data.cs): it turns rows of
// that program's database into FA objects, saved through the program's own facades under the rows' ids, inside the
// caller's transaction.
using System;
using GALRIRIX.BLL;

namespace GALRIRIX.AMA.Data.BO.FA
{
	public static class Mapper
	{
		/// <summary>Предприятие FA для должника: ранее импортированное (тот же id) или новое</summary>
		public static CParty CreateDeptor(DeptorDS.DeptorRow deptor)
		{
			var party = Home.Instance.PartyFacade.GetById(deptor.deptor_id) as CParty;
			if (party == null)
			{
				party = new CParty(deptor.name) { INN = deptor.inn };
				Home.Instance.PartyFacade.Save(party, deptor.deptor_id);
			}
			return party;
		}

		/// <summary>Новый финанализ предприятия с id, названием, периодом и шагом финанализа помощника (периоды - у вызывающего)</summary>
		public static CFinAnalysis CreateFinAnalysis(CParty party, FinanalizDS.FinanalizRow fin, ManagerProcedureDS.ManagerProcedureRow manproc,
			DeptorDS.DeptorRow deptor, ManagerDS.ManagerRow manager, ContactDS.ContactRow contact, DateTime serverTime)
		{
			var finAnalysis = new CFinAnalysis
			{
				Deptor = party, Name = fin.name, StartDate = fin.date_begin, EndDate = fin.date_end, Step = (FinAnalysisSteps)fin.step,
				DateCompilation = serverTime
			};
			Home.Instance.FinAnalizFacade.Save(finAnalysis, fin.finanaliz_id);
			return finAnalysis;
		}
	}
}
