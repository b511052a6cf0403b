/*
 * Data shapes for a calculated indicator: a list of dated values, free-form options, and a
 * conclusion with its edit time, all kept as text. There is also a table shape with headers, rows
 * and options.
 */
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
    public class CalculatedValue {
        public string Date { get; set; }

        public double Value { get; set; }

        public CalculatedValue()
        {
            Date = string.Empty;
            Value = 0;
        }
    }

    public class JsonTable {
        public ICollection<string> Header;
        public IList<object> Rows;
        public IDictionary<string, object> Options;

        /// <summary>
        /// Rows has no initializer, so it must be assigned before this is read or it throws
        /// NullReferenceException.
        /// </summary>
        public bool RowsExists { get { return Rows.Count > 0; } }
    }

    public class CalculatedParameter {
        public IList<CalculatedValue> Values { get; set; }

        public Dictionary<string, object> Options { get; set; }

        public string Conclusion { get; set; }

        public string TimeEditConclusion { get; set; }

        public CalculatedParameter() {
            Values = new List<CalculatedValue>();
            Options = new Dictionary<string, object>();
            Conclusion = string.Empty;
            TimeEditConclusion = string.Empty;
        }
    }
}
