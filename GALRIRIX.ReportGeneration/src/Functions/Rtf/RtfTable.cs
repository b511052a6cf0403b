/*
 * Assembles an RTF table from RtfRow objects. ToString writes one group that holds a single \trowd
 * row definition, with cell properties taken from the first row, followed by the text of every
 * row. An empty table yields an empty string. Text orientation and header turning can be set
 * directly or through Options. They decide which columns get rotated text and whether rows get a
 * minimum height.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GALRIRIX.ReportGeneration.Domain;

namespace GALRIRIX.ReportGeneration.Functions.Rtf {
    public class RtfTable {
        #region Макросы шаблонов бордюра

        //Левая линя бордюра
        private const string borderLeft = @"\clbrdrl\brdrs";
        //Правая линя бордюра
        private const string borderRight = @"\clbrdrr\brdrs";
        //Нижняя линя бордюра
        private const string borderBottom = @"\clbrdrb\brdrs";
        //Верхняя линя бордюра
        private const string borderTop = @"\clbrdrt\brdrs";

        //Макророс, вертикального выравнивания
        private const string clvertalc = @"\clvertalc";

        #endregion

        //Макрос, определения ячеек
        private const string cellHeader = @"\cellx{0}";

        //Макрос, определения начала таблицы
        private const string twowd = @"\trowd";

        //Макрос, управления изменения ширины под содержимое
        private const string trautofit = @"\trautofit1";

        #region Формат и макросы указывающие форматирование границ и их значения

        //Макрос, задающий значение отступа в ячейке снизу
        public const string clpadb = @"\clpadb{0}\clpadfb3";

        //Макрос, задающий значения отступов в ячейке сверху
        public const string clpadt = @"\clpadt{0}\clpadft3";

        //Макрос, задающий значение отстуа в ячейке локольной левой стороной
        public const string clpadl = @"\clpadl{0}\clpadfl3";

        //Макрос, задающий значение отступа в ячейке справа
        public const string clpadr = @"\clpadr{0}\clpadfr3";

        //Макрос, указывающий поворот ячейки
        public const string cltxbtlr = @"\cltxbtlr";

        #endregion

        /// <summary>
        /// Kept by reference. Its entries are read only when Options is assigned, so later edits to
        /// the dictionary take effect only after it is set again.
        /// </summary>
        private IDictionary<string, object> _Options;

        private bool _TurnHeaderText;

        public IList<RtfRow> Rows {
            get; 
            private set;
        }

        public RtfTable()
            : this(new List<RtfRow>()) {
        }

        /// <summary>
        /// Defaults to horizontal, so without options no column is rotated and no row gets a
        /// minimum height.
        /// </summary>
        private TableTextOrientation _TableTextOrientation = TableTextOrientation.Horizontal;

        public RtfTable(IList<RtfRow> rows) {
            Rows = rows;
        }

        public override string ToString() {
            // With no rows there is no first row to take the cell count from, so nothing is
            // written.
            if (Rows.Count == 0) {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder();
            bool isVert = (this.TableTextOrientation == TableTextOrientation.Vertical);
            stringBuilder.AppendFormat("\n{{{0} {1}\n{2}{3}}}", twowd, trautofit, GetCellsProperty(isVert), GetRows(isVert));
            return stringBuilder.ToString();
        }

        private object GetRows(bool textIsVertical) {
            var stringBuilder = new StringBuilder();
            foreach (var row in Rows) {
                stringBuilder.Append(row.ToString(textIsVertical));
            }

            return stringBuilder.ToString();
        }

        private string GetMarginCode(int marginALL) {
            return string.Format("{0}{1}{2}{3}", string.Format(clpadb, marginALL), string.Format(clpadt, marginALL), string.Format(clpadr, marginALL),
                string.Format(clpadl, marginALL));
        }
        /// <summary>
        /// The cell count comes from Rows[0] alone, so every row should have as many cells as the
        /// first. A row with more cells has no \cellx for the extra cells. Each cell gets all four
        /// borders, centered vertical alignment and 100-twip padding.
        /// </summary>
        private string GetCellsProperty(bool textIsVertical) {
            var marginCode = GetMarginCode(100);
				
            var stringBuilder = new StringBuilder();
            for (int i = 1; i <= Rows[0].Cells.Count; i++) {
                var cell = Rows[0].Cells.ElementAt(i - 1);
                // \cltxbtlr rotates text only when vertical orientation is on, and column 1 also
                // needs TurnHeaderText. With three columns and TurnHeaderText false, columns 2 and
                // 3 are rotated.
                stringBuilder.AppendFormat("{0}{1} {2} {3} {4} {5} {6} {7}\n",
                    (textIsVertical && ((TurnHeaderText && i==1)||i!=1))?cltxbtlr:string.Empty,  //Поворот текста
                    borderBottom,                   //Нижняя граница ячейки
                    borderLeft,                     //Левая граница ячейки
                    borderRight,                    //Правая граница ячейки
                    borderTop,                      //Верхняя граница ячейки
                    clvertalc,                      //Задает вертикальное выравнивание текста
                    marginCode,                     //Отступы у ячеек
                    string.Format(cellHeader, i));  //Определяет ячейку
            }

            return stringBuilder.ToString();
        }

        public IDictionary<string, object> Options {
            get {
                return _Options;
            }
            set {
                _Options = value;
                // The keys present overwrite TableTextOrientation and TurnHeaderText immediately,
                // so setting those properties afterwards overrides the dictionary.
                UpdateOptions();
            }
        }
        public TableTextOrientation TableTextOrientation {
            get {
                return _TableTextOrientation;
            }
            set {
                _TableTextOrientation = value;
            }
        }
        public bool TurnHeaderText {
            get {
                return _TurnHeaderText;
            }
            set {
               _TurnHeaderText = value;
            }
        }

        /// <summary>
        /// A null dictionary or a missing key keeps the current value. The values are unboxed by
        /// cast, so an entry of an incompatible type throws InvalidCastException.
        /// </summary>
        private void UpdateOptions() {
            if (_Options == null) {
                return;
            }

            object value;
            if (_Options.TryGetValue("TableTextOrientation", out value)) {
                _TableTextOrientation = (TableTextOrientation)value;
            }
            if (_Options.TryGetValue("TurnHeaderText", out value)) {
                this.TurnHeaderText = (bool)value;
            }
        }
    }
}
