/*
 * Renders one row of a nested table inside an outer cell. The cells' text comes first, then the
 * row definition in a \*\nesttableprops group that ends with \nestrow. Last comes \itap1, which
 * returns to the outer table's level. The row index decides the borders.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GALRIRIX.ReportGeneration.Functions.Rtf {
    public class RtfNestRow {
        //Макрос, определяющий ячейку нижней таблицы
        private const string cellHeader = @"\cellx{0}";

        private const string nesttable = @"\*\nesttableprops";

        private const string nestrow = @"\nestrow";

        private const string itap = @"\itap1";

        private const string trowd = @"\trowd";

        // As in the outer table, the cell edges (\cellx1, \cellx2, ...) only order the cells and
        // the widths come from the content.
        private const string trautofit = @"\trautofit1";

        //Макрос, определяющий вертикальное выравнивание текста по центру
        private const string clvertalc = @"\clvertalc";

        public ICollection<RtfNestCell> Cells {
            get; 
            private set;
        }

        public RtfNestRow()
            : this(new List<RtfNestCell>()) {
        }

        public RtfNestRow(ICollection<RtfNestCell> cells) {
            Cells = cells;
        }

        public override string ToString() {
            return this.ToString(0);
        }

        /// <summary>
        /// For two cells and index 1, the output is both cells, each on its own line, then the
        /// properties group with \cellx1 and \cellx2, then \itap1.
        /// </summary>
        public string ToString(int i) {
            var stringBuilder = new StringBuilder();
            foreach (var cell in Cells) {
                stringBuilder.Append(cell.ToString() + "\n");
            }

            stringBuilder.AppendFormat("{{{0} {1} {2} {3} {4}}}\n{5}", nesttable, trowd, trautofit, GetCellsProperty(i), nestrow, itap);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Each cell gets 100 twips of padding on all sides (the 3 in clpadf* sets the unit to
        /// twips) and centered vertical alignment. Right borders go on every cell but the last, and
        /// top borders on every row but row 0, so only the inner lines are drawn. For row 0 with
        /// three cells, only cells 1 and 2 get a right border, and no cell gets a top border.
        /// </summary>
        private string GetCellsProperty(int row_i) {
            var stringBuilder = new StringBuilder();
            int marginALL = 100;
            var marginCode = @"\clpadb" + marginALL + @"\clpadfb3" + @"\clpadt" + marginALL + @"\clpadft3" + @"\clpadr" + marginALL + @"\clpadfr3" + @"\clpadl" + marginALL + @"\clpadfl3";

            for (int i = 1; i <= Cells.Count; i++) {
                var borders = new StringBuilder();
                if (i != Cells.Count) {
                    borders.Append(@"\clbrdrr\brdrs");
                }
                if (row_i != 0) {
                    borders.Append(@"\clbrdrt\brdrs");
                }
                stringBuilder.AppendFormat("{0}{1}{2}{3}", clvertalc, marginCode, borders.ToString(), string.Format(cellHeader, i));
            }
            return stringBuilder.ToString();
        }
    }
}
