using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// State for PresentationModel with id = FinAnalysisList
	/// </summary>
	[LogicalStateMetadata("FinAnalysisList")]
	public class SFinAnalysisList : SGridBase
	{
		static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(SFinAnalysisList));

		/// <summary>
		/// Incoming arguments
		/// </summary>
		public DependProcListArgs MyArgs
		{
			get { return Arguments != null ? Arguments as DependProcListArgs : null; }
		}

		/// <summary>
		/// Iinitialization
		/// </summary>
		public SFinAnalysisList()
		{
			_log.DebugFormat("Creating new state...");
		}

		/// <summary>
		/// Title
		/// </summary>
		public override string Title
		{
			get { return "Список финанализов"; }
		}

		/// <summary>
		/// Data load
		/// </summary>
		protected override void LoadData()
		{
			Title = "Анализ финансово-хозяйственного состояния";
			
			// ToList runs the facade query once, so the grid does not repeat it on each
			// enumeration.
			DataSource = Home.Instance.FinAnalizFacade.GetFinAnalysisForPFinAnalysisList().ToList();
		}
	}
}
