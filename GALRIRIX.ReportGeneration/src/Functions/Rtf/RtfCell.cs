/*
 * Builds the RTF text of one outer table cell, either from plain content or from nested table
 * rows. Plain cells are measured in 12-point Calibri so RtfRow can compare their sizes. Nested-row
 * cells have no size. The text is fixed at construction.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace GALRIRIX.ReportGeneration.Functions.Rtf {
    public class RtfCell {
        //Макрос определяющий выравнивание в ячейке по центру
        private const string qc = @"\qc";

        private const string intbl = @"\intbl";

        private const string cell = @"\cell";

        private const string pard = @"\pard";

        private readonly object cellContent;

        public bool ContainsNestRow {
            get;
            private set;
        }

        public SizeF? Size {
            get; 
            private set;
        }

        public RtfCell(string content) {
            ContainsNestRow = false;
            // Content goes in verbatim, so it must already be valid RTF. The measured size is that
            // of the raw string, markup included.
            cellContent = string.Format("{0} {1} {2}{3}", pard, intbl, content, cell);
            var font = new Font("Calibri", 12);
            Size = RtfHelper.MeasureString(content, font);
        }

        /// <summary>
        /// Only this constructor sets ContainsNestRow; the two-argument one leaves it false.
        /// </summary>
        public RtfCell(IEnumerable<RtfNestRow> rows) : this(rows, string.Empty) {
            this.ContainsNestRow = true;           
        }

        public RtfCell(IEnumerable<RtfNestRow> rows, string content) {
            cellContent = GetNestRowsContent(rows) + content + cell;
        }

        /// <summary>
        /// Rows are numbered from 0 so that RtfNestRow draws no top border above the first row.
        /// </summary>
        private string GetNestRowsContent(IEnumerable<RtfNestRow> rows) {
            var sb = new StringBuilder();
            int i = 0;
            foreach (var row in rows) {
                sb.Append(row.ToString(i++) + "\n");                    
            }
            return sb.ToString();
        }

        public override string ToString() {
            return cellContent + "\n";
        }
    }
}
