/*
 * Layout settings for report tables. MainOptions groups a units string, balance table settings,
 * indicator table settings and flags. TableOfBalance extends TableOfIndicators with an optional
 * TypeTable. The orientation properties are nullable only on input: a null assignment is ignored
 * and the getter always returns a value. The defaults are horizontal orientation, seven horizontal
 * periods and no turned header text.
 */
namespace GALRIRIX.ReportGeneration.Domain {
    public class MainOptions {
        /// <summary>
        /// Both table settings objects are created here, so they are never null after construction.
        /// ProcedureType is not set and starts null.
        /// </summary>
        public MainOptions() {
            Units = string.Empty;
            TableOfBalance = new TableOfBalance();
            TableOfIndicators = new TableOfIndicators();
        }

        public string Units { get; set; }

        public TableOfBalance TableOfBalance { get; set; }


        public TableOfIndicators TableOfIndicators { get; set; }
        
        public bool IsSimplified { get; set; }

        /// <summary>
        /// Показывать столбец отклонения между периодами.
        /// </summary>
        public bool ShowColumnWithDeflectionBetweenPeriods { get; set; }

        /// <summary>
        /// Тип процедуры банкротства (имя значения перечисления).
        /// </summary>
        public string ProcedureType { get; set; }
    }

    [System.Serializable]
    public class TableOfBalance : TableOfIndicators
    {
        public TypeTable? TypeTable { get; set; }
    }

    [System.Serializable]
    public class TableOfIndicators {
        private short _MaxCountPeriodsHorizontal = 7;
        private TableOrientation _TableOrientation = Domain.TableOrientation.Horizontal;
        private TableTextOrientation _TableTextOrientation = Domain.TableTextOrientation.Horizontal;
        private bool _TurnHeaderText = false;

        public TableOrientation? TableOrientation {
            get { return _TableOrientation; }
            set {
                // Assigning null, for example from an explicit null in input data, keeps the
                // current orientation.
                if (value.HasValue) {
                    _TableOrientation = value.Value;
                }
            }
        }

        public TableTextOrientation? TableTextOrientation {
            get { return _TableTextOrientation; }
            set {
                if (value.HasValue) {
                    _TableTextOrientation = value.Value;
                }
            }
        }

        /// <summary>
        /// No range check: zero or negative values are stored as given.
        /// </summary>
        public short MaxCountPeriodsHorizontal {
            get { return _MaxCountPeriodsHorizontal; }
            set { _MaxCountPeriodsHorizontal = value; }
        }

        public bool TurnHeaderText {
            get {
                return _TurnHeaderText;
            }
            set {
                _TurnHeaderText = value;
            }
        }
    }
}
