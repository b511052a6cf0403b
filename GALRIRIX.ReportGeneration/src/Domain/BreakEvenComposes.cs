/*
 * Carries break-even figures that are already rendered as strings, plus date-keyed revenue and
 * cost forecasts and a diagram string; nothing here computes them.
 */
using System;
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
    public class BreakEvenComposes {
        //Выручка
        public string Revenue { get; set; }

        //Переменные Издержки
        public string VariableCosts { get; set; }

        //Постоянные Издержки
        public string FixedCosts { get; set; }

        public string Costs { get; set; }

        public string BreakEven { get; set; }

        public string FactorOfSafety { get; set; }

        public IEnumerable<KeyValuePair<DateTime, decimal>> RevenuePrediction { get; set; }

        public IEnumerable<KeyValuePair<DateTime, decimal>> CostsPrediction { get; set; }

        public string Diagram { get; set; }

        public BreakEvenComposes() {
            // Costs and Diagram are not in this chain, so they and both prediction sequences stay
            // null until assigned.
            Revenue = VariableCosts = FixedCosts = BreakEven = FactorOfSafety = string.Empty;
        }
    }
}
