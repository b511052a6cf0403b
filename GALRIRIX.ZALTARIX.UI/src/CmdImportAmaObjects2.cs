/*
 * Runs the wizard that imports bankruptcy-estate objects from an external program into the current
 * financial analysis. A disposable SProceduresLoad built from the sender's SFinAnaliz state feeds
 * both the page list and the wizard. When it holds procedures, the first one is marked for import
 * and a second, process page is added. A successful wizard run refreshes the current page.
 */
using System.Collections.Generic;
using System.Windows.Input;
using log4net;
using GALRIRIX.FA.Interop;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Команда импорта АМА объектов (но без шагов по процедурам фина)
    /// </summary>
    public class CmdImportAmaObjects2 : MainCommand
    {
        #region Ctor

        public CmdImportAmaObjects2()
            : base("Импортировать баланс", "CmdImportFinAnalysis", typeof(PFinAnalysisList))
        {
        }

        #endregion

        #region Overrides of BaseCommand

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        /// <summary>
        /// Lazy iterator: the mass page always comes first, and the process page is yielded only
        /// when HasProcedures is true, so the wizard gets one or two pages.
        /// </summary>
        private IEnumerable<VWizardPageWrapper> GetPages(bool HasProcedures )
        {
            yield return new VWizardPageWrapper(new VAMAImportMass(), false);

            if (HasProcedures)
            {
                yield return new VWizardPageWrapper(new VAMAImportProcessMass("Импортирование объектов конкурсной массы"), false, true);
            }
         }

        /// <summary>
        /// True only for a non-null load with at least one procedure. Any exception while reading
        /// Procedures is logged and counted as false, which also drops the second wizard page.
        /// </summary>
        private bool HasFinAnalysis(SProceduresLoad import)
        {
            try
            {
                return import != null && import.Procedures.Count > 0;
            }
            catch (System.Exception ex)
            {
                _log.Error(ex);
                return false;
            }
        }

        #region Overrides of BaseCommand

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The load object is disposed only after the wizard has closed and any refresh has
            // run.
            using (var import = new SProceduresLoad(MyState<SFinAnaliz>(sender)))
            {
                if (HasFinAnalysis(import))
                {
                    import.Procedures[0].IsImport = true;
                }

                // GetValueOrDefault turns a null wizard result into false, so only an explicit
                // true triggers the refresh.
                if (WizardStarter.Start(
                    "Импорт объектов из программы «Помощник арбитражного управляющего»", GetPages(HasFinAnalysis(import)), import, "Закрыть", null).GetValueOrDefault())
                {
                    NavigationCommands.Refresh.Execute(null, null);
                }
            }
        }

        #endregion
    }
}
