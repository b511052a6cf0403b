/*
 * Screen state for a deliberate-bankruptcy check over a set of periods. It picks four named
 * complex factors from CPeriod.Factors, builds a date-to-value series for each across the periods,
 * and wraps each series together with its conclusion from DeliberateBankruptcyOutputs in a
 * DeliberateBankruptcyFactor. Every factor is given SetCurrentDeliberateBankruptcyFactor as a
 * callback, and Interval and IntervalType are only stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using System.Windows;
using GALRIRIX.ReportGeneration;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SDeliberateBankruptcy : SBaseState
    {
        public int Interval { get; set; }
        public string IntervalType { get; set; }
        private IEnumerable<CPeriod> _periods;
        public SDeliberateBankruptcy(IEnumerable<CPeriod> periods, int interval, string intervalType)
        {
            _periods = periods;
            Interval = interval;
            IntervalType = intervalType;
        }
            
        public static IEnumerable<KeyValuePair<DateTime, decimal>> GetCollectionByFactor(IEnumerable<CPeriod> periods, Func<CPeriod, decimal> getValue)
        {
            // Lazy projection: getValue runs again each time the returned sequence is enumerated.
            return periods.Select(p => new KeyValuePair<DateTime, decimal>(p.Date, getValue(p)));
        }

        private IEnumerable<DeliberateBankruptcyFactor> _Factors;
        /// <summary>
        /// Caches the iterator, not a list, so every enumeration reruns GetFactors and builds new
        /// factor objects.
        /// </summary>
        public IEnumerable<DeliberateBankruptcyFactor> Factors { get { return _Factors ?? (_Factors = GetFactors()); } }

        private IEnumerable<DeliberateBankruptcyFactor> GetFactors()
        {
            // Only factors whose Property equals one of these names exactly are kept, in
            // CPeriod.Factors order.
            string[] factorsName = new string[] { "КАбЛ", "КТЛ", "ПООДеА", "СПпТО" };
            var complexFactorInfos = from cfi in CPeriod.Factors.Where(f => factorsName.Any(name => name == f.Property)) 
                                     let collection = GetCollectionByFactor(_periods, p => p.ComplexFactor(cfi.Property))
                                     select new DeliberateBankruptcyFactor(cfi.Name, DeliberateBankruptcyOutputs.GetOutputByFactorName(cfi.Property, collection).Conclusion, collection, SetCurrentDeliberateBankruptcyFactor);
            foreach (var factor in complexFactorInfos)
            {
                yield return factor;
            }
        }
        private DeliberateBankruptcyFactor _CurrentDeliberateBankruptcyFactor;
        public void SetCurrentDeliberateBankruptcyFactor(DeliberateBankruptcyFactor factor)
        {
            CurrentDeliberateBankruptcyFactor = factor;
        }

        /// <summary>
        /// Defaults to the first factor without raising a notification; First throws if no factor
        /// matched.
        /// </summary>
        public DeliberateBankruptcyFactor CurrentDeliberateBankruptcyFactor { get { return _CurrentDeliberateBankruptcyFactor ?? (_CurrentDeliberateBankruptcyFactor = Factors.First()); } set { _CurrentDeliberateBankruptcyFactor = value; OnPropertyChanged("CurrentDeliberateBankruptcyFactor"); } }
    }
}
