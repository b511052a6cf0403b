using System;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Период в списке выбора периода страницы значений показателей. Два элемента с одним Id
    /// равны, поэтому текущий период находится в списке.
    /// </summary>
    public class PeriodWrapper
    {
        public PeriodWrapper(CPeriod period)
        {
            Id = period.Id;
            Date = period.Date;
            Name = period.StepIsQuarter ? period.QuarterDate : period.ShortDate;
        }

        public Guid Id { get; private set; }

        public DateTime Date { get; private set; }

        public string Name { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as PeriodWrapper;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
