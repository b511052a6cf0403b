/*
 * Opens one of three conclusion constructor dialogs on the financial-analysis page and afterwards
 * reloads the page state. The command parameter selects the dialog, and the sender must be the
 * PFinAnaliz page. Each dialog edits a new conclusion state that shares the page's analysis object
 * through the facade. Errors are logged rather than thrown.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда загрузки данных о показателях финансового анализа (вкладка выводы)
    /// </summary>
    public class CmdShowConclusionConstructor : BaseCommand
    {
        private void EditObject<TView, TState>(PFinAnaliz sender, Size size)
            where TView : VDialog, new()
            where TState : SConclusionBase, new()
        {
            // Only ObjectForEdit is taken from the page; the rest of TState starts from its
            // default constructor.
            var sConclusion = new TState { ObjectForEdit = sender.MyState.ObjectForEdit };
            StandardFunctions.EditObject<CFinAnalysis, TView>(sConclusion, Home.Instance.FinAnalizFacade, false, size);
        }

        private void ReloadState(SFinAnaliz stateFinAnaliz)
        {
            try
            {
                // Reloads the analysis, then raises PropertyChanged for the three outputs and the
                // FOutput2 constructor flag so bindings re-read them; a failure is only logged.
                stateFinAnaliz.RealoadObjectForEdit();

                stateFinAnaliz.OnPropertyChanged(new[] { "FOutput1", "FOutput2", "FOutput3", "CanOpenConstructorForFOutput2" });
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PFinAnaliz pFinAnaliz = null;

            try
            {
                // A parameter that is not an FConclusions throws here, before pFinAnaliz is set,
                // so the finally block reloads nothing.
                var conclusionType = (FConclusions)e.Parameter;

                pFinAnaliz = sender as PFinAnaliz;
                if (pFinAnaliz == null)
                {
                    _log.Error("sender is not PFinAnaliz");
                    return;
                }

                _log.DebugFormat("Conclusion Type is {0}", conclusionType);

                RunConclusionConstructor(conclusionType, pFinAnaliz);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            finally
            {
                // Runs after success, after an error, or after an unmatched conclusion type, as
                // long as the sender was a page with a state.
                if (pFinAnaliz != null && pFinAnaliz.MyState != null)
                    ReloadState(pFinAnaliz.MyState);
            }
        }

        private void RunConclusionConstructor(FConclusions conclusionType, PFinAnaliz pFinAnaliz)
        {
            // Sizes differ per dialog: 520 by 280, 650 by 280 and 520 by 285; any other enum value
            // opens no dialog.
            switch (conclusionType)
            {
                case FConclusions.One:
                    EditObject<ConclusionOne, SConclusionOne>(pFinAnaliz, new Size(520, 280));
                    break;
                case FConclusions.Two:
                    EditObject<ConclusionTwo, SConclusionTwo>(pFinAnaliz, new Size(650, 280));
                    break;
                case FConclusions.Three:
                    EditObject<ConclusionThree, SConclusionThree>(pFinAnaliz, new Size(520, 285));
                    break;
            }
        }
    }
}
