/*
 * Holds one financial analysis: its periods, debtor, units, step, date range, JSON parameter
 * strings and a notifying name. The extension methods decide whether a period is the analysis's
 * first or last by combining the period's own flag with a step check against the analysis's start
 * or end date.
 */
using System;
using System.Collections.Generic;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Класс, представляющий финансового анализа
    /// </summary>
    public class CFinAnalysis : BaseObject
    {
        public virtual ISet<CPeriod> Periods { get; set; }

        public virtual CParty Deptor { get; set; }
        
        public virtual FactorUnits FactorUnit { get; set; }

        public virtual FinAnalysisSteps Step { get; set; }

        public virtual string CompanyName { get; set; }

        public virtual DateTime StartDate { get; set; }
        
        public virtual DateTime EndDate { get; set; }
        
        /// <summary>
        /// Computed on every read as StartDate plus five years, so it follows any change to
        /// StartDate.
        /// </summary>
        public virtual DateTime MaxEndDate { get { return StartDate.AddYears(5); } }

        /// <summary>
        /// Параметрические данные по признакам банкротства
        /// </summary>
        public virtual string BankrupsyJson { get; set; }

        /// <summary>
        /// Параметрические данные по массовым показателям
        /// </summary>
        public virtual string MassObjectsJson { get; set; }

        /// <summary>
        /// Вид процедуры задолженности
        /// </summary>
        public virtual ProcedureType ProcedureType { get; set; }

        private DateTime? _DateCompilation;

        public virtual DateTime? DateCompilation
        {
            get
            {
                // An analysis with an empty Id reports the current time instead of the stored
                // value.
                if (Id == Guid.Empty)
                    return DateTime.Now;

                return _DateCompilation;
            }
            set
            {
                // Assigning null is ignored, so this setter cannot clear a stored date.
                if (value.HasValue)
                    _DateCompilation = value.Value;
            }
        }

        protected string _name; 
        public virtual string Name
        {
            get { return _name; }
            set
            {
                _name = value; 
                OnPropertyChanged("Name");
            }
        }

        public virtual string Period
        {
            // Both ends use the current culture's short date format.
            get { return String.Format("{0} — {1}", StartDate.ToShortDateString(), EndDate.ToShortDateString()); }
        }

        public virtual string Outputs { get; set; }

        public virtual string Variables { get; set; }
    }

    public static class CFinAnalysisExtensionMethods
    {
        public static bool IsPeriodLast(this CFinAnalysis fin, CPeriod period)
        {
            // Periods are compared with EndDate; if the period's IsLast flag is set, the step
            // check is skipped.
            return period.IsLast || FFinAnaliz.IsPeriodIsInCurrentStep(period.Date, fin.EndDate, fin.Step);
        }

        public static bool IsPeriodFirst(this CFinAnalysis fin, CPeriod period)
        {
            // Same check as IsPeriodLast, but against StartDate and the IsFirst flag.
            return period.IsFirst || FFinAnaliz.IsPeriodIsInCurrentStep(period.Date, fin.StartDate, fin.Step);
        }
    }
}
