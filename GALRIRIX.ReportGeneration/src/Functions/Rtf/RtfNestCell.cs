/*
 * Wraps content as a cell of a nested table: \itap2 puts the paragraph at nesting level 2 and
 * \nestcell ends the cell. Content is not escaped.
 */
namespace GALRIRIX.ReportGeneration.Functions.Rtf {
    public class RtfNestCell {
        private const string itap = @"\itap2";

        private const string nestcell = @"\nestcell";

        private readonly object cellContent;

        public RtfNestCell(string content) {
            cellContent = string.Format("{0} {1}{2}", itap, content, nestcell);
        }

        public override string ToString() {
            return cellContent.ToString();
        }
    }
}
