/*
 * Writes one outer table row as its cells' text followed by \row and \pard. The row relies on the
 * single row definition that RtfTable writes before the first row.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace GALRIRIX.ReportGeneration.Functions.Rtf {
    public class RtfRow {
        //Макрос, определяющий конец строки
        private const string row = @"\row";

        //Макрос, определяющий начало параграфа
        private const string pard = @"\pard";

        //Макрос, определяющий высоту строки
        private const string trrh = @"\trrh{0}";

        public ICollection<RtfCell> Cells {
            get; 
            private set;
        }

        /// <summary>
        /// Returns the largest measured width among the cells, counting unmeasured nested-row cells
        /// as 0. With no cells, Max throws InvalidOperationException.
        /// </summary>
        public float Height {
            get {
                return Cells.Max(cell => {
                    if (!cell.Size.HasValue) {
                        return 0;
                    }

                    return cell.Size.Value.Width;
                });
            }
        }

        public RtfRow()
            : this(new List<RtfCell>()) {
        }

        public RtfRow(ICollection<RtfCell> cells) {
            Cells = cells;
        }

        public string ToString(bool textIsVertical) {
            var sb = new StringBuilder();

            // Vertical text gets a minimum row height of 75 pixels, written as \trrh1125.
            if (textIsVertical) {
                sb.AppendFormat(trrh, RtfHelper.PixelsToTwips(75));
            }
            foreach (var cell in Cells) {
                sb.Append(cell.ToString());
            }
            sb.Append(row);
            sb.Append(pard);
            return sb.ToString() + "\n";
        }
    }
}
