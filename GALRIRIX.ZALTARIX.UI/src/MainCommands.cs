/*
 * Generates documents through the Documents registry. A context is built from the source object,
 * Produce creates the document, and Generate writes it out. Document generation can first show a
 * dialog where the user edits the file name. Grid printing exports the first grid found on the
 * current page with UTF-8 encoding.
 */
using System;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIKernel;
using GALRIRIX.ZALTARIX.UI.Main;
using GALRIRIX.UIBase;
using GALRIRIX.ZALTARIX.Reports;
using GALRIRIX.ReportLib;
using System.Windows.Controls;
using log4net;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using System.Text;

namespace GALRIRIX.ZALTARIX.UI {
    public class CmdGenDocument : MainCommand {

        private static ILog _log = LogManager.GetLogger(typeof(CmdGenDocument));

        public CmdGenDocument() : base("Создание документа", "CmdGenDocument", typeof(WMain)) { }

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {

        }

        /// <summary>
        /// Short form that always shows the generation dialog.
        /// </summary>
        public static void GenDocument(BaseObject obj, Guid docId) {
            GenDocument(obj, docId, true);
        }

        /// <summary>
        /// Generates the financial analysis document without the dialog. The file name is whatever
        /// the state holds, or DocFilename if that is blank.
        /// </summary>
        public static void GenFa(CFinAnalysis fa) {
            // => теперь для экспериментальных и стандартных ФА GenFa(fa, false)   - потому что форматы [Дата, Актив, Пассив] разные, данные файла одни и те же
            GenDocument(fa, Documents.FinAnalizId, false);  // все таки (наверное) экспериментальный формат нужен при расчете ФА
        }

        public static void GenDocument(BaseObject obj, Guid docId, bool isShowDialog = true) {
            _log.Debug("");
            _log.DebugFormat("Starting document {0} generation...", docId);

            // The context is built from obj cast to CFinAnalysis.
            var ctx = new CtxFinAnalysis((object)obj as CFinAnalysis);

            IDocument doc = Documents.Instance.Produce(docId, ctx);

            // When Produce returns null, generation stops without a message.
            if (doc == null)
                return;

            SFinDocGeneration state = new SFinDocGeneration(doc, ctx);
            // т.к. генерация и построение графиков выполняется асинхронно - после отработки круг сначала строит документ, потом генерит графики,
            // после чего сохраняет его в файл.
            ShowGenerationDialog(doc, state, isShowDialog);
        }

        private static bool ShowGenerationDialog(IDocument doc, SFinDocGeneration state, bool isShowDialog = true) {
            // Without the dialog the result is true. With the dialog, a null result from
            // DialogStarter also counts as true, so only an explicit false cancels generation.
            bool dlResult = isShowDialog ? DialogStarter.Start<VDocGeneration>(state) ?? true : true;

            if (dlResult) {
                // A blank or whitespace-only FileName falls back to DocFilename. For example, "  "
                // trims to an empty string, so DocFilename is used.
                string fileName = string.IsNullOrEmpty(state.FileName.Trim()) ? state.DocFilename : state.FileName;
                Documents.Instance.Generate(doc, fileName);
            }
            // Forces a full collection, waits for pending finalizers, then collects again so that
            // objects released by those finalizers are reclaimed as well. This runs whether or not
            // the document was generated.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            return dlResult;
        }
    }

    public class CmdPrintGrid : MainCommand {

        private static ILog _log = LogManager.GetLogger(typeof(CmdPrintGrid));

        public CmdPrintGrid() : base("Печать списка в Excel", "CmdPrintGridReport", typeof(WMain)) { }

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {
            // Searches the current page content for the first VGridBase. Nothing happens if none
            // is found or if it has no Grid.
            var grid = WPFParentFinder.TryFindFirstChild<VGridBase>(MainView(sender).GetPageContent());
            if (grid != null && grid.Grid != null) {
                var ctx = new CGridContext(grid.Grid);
                var doc = Documents.Instance.Produce(Documents.GridReportId, ctx);
                if (doc != null)
                    Documents.Instance.Generate(doc, string.Empty, Encoding.UTF8);
            }
        }
    }
}
