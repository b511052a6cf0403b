/*
 * Settings dialog state that loads a financial analysis by the id in its arguments and edits it
 * through a CtxFinAnalysis.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.ZALTARIX.Reports;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SFinSettings : SDialog<CtxFinAnalysis>
    {
        public FinAnalysisArgs MyArgs
        {
            get
            {
                // Null when Arguments is not a FinAnalysisArgs, and LoadData then fails with
                // NullReferenceException.
                return Arguments as FinAnalysisArgs;
            }
        }

        protected override void LoadData()
        {
            var fa = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(MyArgs.FinAnalysisId);
            // An unknown id raises ObjectNotFoundException rather than leaving ObjectForEdit
            // unset.
            if (fa == null)
            {
                throw new ObjectNotFoundException(String.Format("FinAnalysis with id: '{0}' not found", MyArgs.FinAnalysisId));
            }

            ObjectForEdit = new CtxFinAnalysis(fa);
            this.Title = "Параметры документа";
        }
    }
}
