using System;
using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.ZALTARIX.UI;
using Xunit;

namespace GALRIRIX.Tests.UI
{
    // The break-even part of the analysis card (SBreakEven, built by the card's factor state from the
    // analysis's periods and step), on periods of an analysis made in a copy of the shipped database,
    // as the business-layer tests do (Home is process-wide: one test at a time).
    public class BreakEvenTests : ShippedDatabase
    {
        private static CPeriod[] YearlyPeriodsWithRevenueAndCosts(Home home, decimal[] revenue, decimal costs)
        {
            CFinAnalysis fa = CreateAnalysis(home, "Полный");
            CPeriod[] periods = home.PeriodFacade.GetByFinAnalysis(fa).ToArray();
            for (int i = 0; i < periods.Length; i++)
            {
                home.FinAnalizFacade.ChangeFactorValue(periods[i].SortedValues.First(v => v.Code == FCode.r2110), revenue[i]);
                home.FinAnalizFacade.ChangeFactorValue(periods[i].SortedValues.First(v => v.Code == FCode.r2120), costs);
            }
            home.ReloadMainSession();
            return home.PeriodFacade.GetByFinAnalysis(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id)).ToArray();
        }

        [Fact]
        public void YearlyAnalysisIsForecastOneYearOnAndRevenueOverCostsIsConcluded()
        {
            Home home = Start();
            CPeriod[] periods = YearlyPeriodsWithRevenueAndCosts(home, new[] { 100m, 200m, 300m, 400m }, 250m);

            // As the card's factor state builds it: periods, the analysis's step, axis interval, units.
            var breakEven = new SBreakEven(periods, periods.Last().FinAnalysis.Step, 1, "Years", "т.р.");

            // The last known period, then the forecast one year on.
            Assert.Equal(new[] { new DateTime(2021, 12, 31), new DateTime(2022, 12, 31) }, breakEven.DatePeriods);
            Assert.Equal(new[] { "тек. период", "прогноз" }, breakEven.TitlePeriods);
            Assert.Equal(400m, breakEven.Revenue.First().Value);
            Assert.Equal(250m, breakEven.Costs.First().Value);
            Assert.Contains("выручка предприятия может превысить суммарные затраты на 150 т.р.", breakEven.Conclusion);
        }

        [Fact]
        public void CostsAboveEveryForecastRevenueGiveNoBreakEven()
        {
            var costs = new[] { new DateTime(2021, 12, 31), new DateTime(2022, 12, 31) }.Select(d => new System.Collections.Generic.KeyValuePair<DateTime, decimal>(d, 500m));
            var revenue = costs.Select(c => new System.Collections.Generic.KeyValuePair<DateTime, decimal>(c.Key, 400m));

            Assert.Equal("В ближайшее время предприятие не сможет достигнуть точки безубыточности.", SBreakEven.GetConclusion(costs, revenue, "т.р."));
        }
    }
}
