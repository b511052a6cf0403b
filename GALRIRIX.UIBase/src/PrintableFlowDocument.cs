using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A flow document shown on a page that can be copied for printing or export.
    /// </summary>
    public class PrintableFlowDocument : FlowDocument
    {
        /// <summary>
        /// A new document holding a copy of this document's content, so the copy can be changed
        /// (title, column widths) without touching the page.
        /// </summary>
        public FlowDocument DocumentCopyForPrint()
        {
            var copy = new FlowDocument();
            using (var stream = new MemoryStream())
            {
                new TextRange(ContentStart, ContentEnd).Save(stream, DataFormats.XamlPackage);
                stream.Position = 0;
                new TextRange(copy.ContentStart, copy.ContentEnd).Load(stream, DataFormats.XamlPackage);
            }
            return copy;
        }
    }
}
