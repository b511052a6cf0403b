/*
 * Maintains financial-analysis records: it reads factor values and variables, edits a factor value
 * and saves its chain of parent values, and rebuilds an analysis's reporting periods whenever a
 * CFinAnalysis goes through SaveImpl. The rebuild runs RecalculatePeriods, then
 * ReorganizeYearPeriods or ReorganizeQuarterPeriods. Each date goes through GetPeriod and
 * AddPeriod, which reuse or create a saved CPeriod. Existing periods missing from the new list are
 * deleted, and Prev/Next links are set along the list. PreDelete removes periods and their factor
 * values before an analysis is deleted. Static helpers map dates to quarter or year boundaries,
 * and the rest query analyses and build per-factor series and charts for reports.
 */
namespace GALRIRIX.BLL
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using NHibernate.Criterion;

    // ReSharper disable PossiblyMistakenUseOfParamsMethod
    // ReSharper disable MemberCanBeMadeStatic.Local
    public class FFinAnaliz : BaseFacade
    {
        public const string MSG_ERROR_FINANALYSIS = "Ошибка при создании данных финансового анализа";

        public const string MSG_ERROR_FA_INVALID_PERIOD = "Неправильно задан период времени для финансового анализа";

        public const string MSG_ERROR_FINANALYSIS_DEL = "Ошибка при удалении данных финансового анализа";

        public FFinAnaliz(Home home) : base(home)
        {
        }

        /// <summary>
        /// Returns the values of one factor code within the analysis, keyed by period date and
        /// sorted ascending; SortedDictionary.Add throws if two values share the same period date.
        /// </summary>
        public IDictionary<DateTime, decimal> GetFactors(CFinAnalysis fa, FCode code)
        {
            IList<CFactorValue> values = this.Session.CreateCriteria(typeof(CFactorValue))
                .Add(Restrictions.Eq("Code", code))
                .CreateCriteria("FinAnalysis")
                .Add(Restrictions.Eq("FinAnalysis", fa))
                .List<CFactorValue>();
            SortedDictionary<DateTime, decimal> result = new SortedDictionary<DateTime, decimal>();
            foreach (CFactorValue v in values)
            {
                result.Add(v.Period.Date, v.Value);
            }

            return result;
        }

        public FinAnalysisVariables GetVariables(CFinAnalysis fa)
        {
            // A null or empty Variables string yields a default object instead of being
            // deserialized.
            return string.IsNullOrEmpty(fa.Variables)
                ? new FinAnalysisVariables()
                : Serializer<FinAnalysisVariables>.DeSerialize(fa.Variables);
        }

        /// <summary>
        /// Sets the value on both the caller's instance and a copy loaded for editing, so the
        /// in-memory object matches what is saved. The work runs in one transaction; any exception
        /// rolls it back and is rethrown as BLLException wrapping the original.
        /// </summary>
        public void ChangeFactorValue(CFactorValue factorvalue, decimal newvalue, bool isRecalculateParent = true)
        {
            try
            {
                Home.Instance.StartEdit();
                Home.Instance.BeginTransaction();
                CFactorValue factorCopyForEdit = this.LoadObjectCopyForEdit(factorvalue);
                // With recalculation, SetValueWithRecheckParent is used instead of plain
                // assignment, and afterwards every ancestor value is saved too.
                if (isRecalculateParent)
                {
                    factorvalue.SetValueWithRecheckParent(newvalue);
                    factorCopyForEdit.SetValueWithRecheckParent(newvalue);
                }
                else
                {
                    factorCopyForEdit.Value = newvalue;
                    factorvalue.Value = newvalue;
                }

                Home.Instance.FinAnalizFacade.Save(factorCopyForEdit);

                if (isRecalculateParent)
                {
                    // Walks up from the edited copy, saving each parent until GetParentFactorValue
                    // returns null.
                    CFactorValue parent = factorCopyForEdit.GetParentFactorValue();
                    while (parent != null)
                    {
                        Home.Instance.FinAnalizFacade.Save(parent);
                        parent = parent.GetParentFactorValue();
                    }
                }

                Home.Instance.CommitTransaction();
            }
            catch (Exception e)
            {
                Home.Instance.RollbackTransaction();
                _log.Error("Ошибка при сохранении значения показателя", e);
                throw new BLLException("При сохранении значения показателя произошла ошибка!", e);
            }

        }

        /// <summary>
        /// Same steps as ChangeFactorValue but without StartEdit, transaction or catch, so the
        /// caller owns the transaction and exceptions reach it unchanged.
        /// </summary>
        public void ChangeFactorValueWithoutTransaction(CFactorValue factorvalue, decimal newvalue, bool isRecalculateParent = true)
        {
            CFactorValue factorCopyForEdit = this.LoadObjectCopyForEdit(factorvalue);
            if (isRecalculateParent)
            {
                factorvalue.SetValueWithRecheckParent(newvalue);
                factorCopyForEdit.SetValueWithRecheckParent(newvalue);
            }
            else
            {
                factorCopyForEdit.Value = newvalue;
                factorvalue.Value = newvalue;
            }

            Home.Instance.FinAnalizFacade.Save(factorCopyForEdit);

            if (isRecalculateParent)
            {
                CFactorValue parent = factorCopyForEdit.GetParentFactorValue();
                while (parent != null)
                {
                    Home.Instance.FinAnalizFacade.Save(parent);
                    parent = parent.GetParentFactorValue();
                }
            }
        }

        protected override void SaveImpl(BaseObject obj)
        {
            // The base save runs first, so the analysis is stored before its periods are rebuilt
            // from its current dates and step.
            base.SaveImpl(obj);

            var fin = obj as CFinAnalysis;
            if (fin != null)
            {
                this.RecalculatePeriods(fin);
            }
        }

        /// <summary>
        /// Months whose first day opens a quarter; used by IsStartPeriod.
        /// </summary>
        private static int[] startQuarterMonths = { 1, 4, 7, 10 };

        /// <summary>
        /// Loads the analysis's existing periods, builds the new ordered list (any step other than
        /// Year is treated as quarters), deletes existing periods absent from it, then links
        /// neighbours. Deleting first clears links to removed periods before the survivors are
        /// relinked.
        /// </summary>
        public LinkedList<CPeriod> RecalculatePeriods(CFinAnalysis fin)
        {
            IList<CPeriod> ePeriods = null;
            ePeriods = Home.Instance.PeriodFacade.GetByFinAnalysis(fin);
            LinkedList<CPeriod> periods = null;
            if (fin.Step == FinAnalysisSteps.Year)
            {
                periods = this.ReorganizeYearPeriods(fin, ePeriods);
            }
            else
            {
                periods = this.ReorganizeQuarterPeriods(fin, ePeriods);
            }

            this.DeleteOldPeriods(ePeriods, periods);
            this.SetLinksForPeriods(periods);
            return periods;
        }

        /// <summary>
        /// Maps a date to the last day of its quarter, e.g. 10 May gives 30 June.
        /// </summary>
        private DateTime GetDateEndQuarter(DateTime date)
        {
            switch (date.Month)
            {
                case 1:
                case 2:
                case 3:
                    return new DateTime(date.Year, 3, 31);
                case 4:
                case 5:
                case 6:
                    return new DateTime(date.Year, 6, 30);
                case 7:
                case 8:
                case 9:
                    return new DateTime(date.Year, 9, 30);
                default:
                    return new DateTime(date.Year, 12, 31);
            }
        }

        /// <summary>
        /// Moves by whole months and snaps to the month's last day. From 30 Sep,
        /// DateTime.AddMonths(3) gives 30 Dec, and the snap turns it into 31 Dec, so repeated calls
        /// stay on quarter ends.
        /// </summary>
        private DateTime AddMonths(DateTime currentDate, int numberMonths)
        {
            var start = currentDate.AddMonths(numberMonths);
            return new DateTime(start.Year, start.Month, DateTime.DaysInMonth(start.Year, start.Month));
        }

        /// <summary>
        /// True only for 1 Jan, 1 Apr, 1 Jul and 1 Oct.
        /// </summary>
        private bool IsStartPeriod(DateTime date)
        {
            return date.Day == 1 && startQuarterMonths.Any(m => m == date.Month);
        }

        /// <summary>
        /// Example: start 1 Jan 2020, end 15 Aug 2020 gives 31 Dec 2019, 31 Mar 2020, 30 Jun 2020,
        /// 15 Aug 2020. With end 1 Jul 2020 the last is 30 Jun 2020, which is not repeated.
        /// </summary>
        private LinkedList<CPeriod> ReorganizeQuarterPeriods(CFinAnalysis fin, IList<CPeriod> ePeriods)
        {
            var periods = new LinkedList<CPeriod>();
            DateTime start = this.GetDateEndQuarter(fin.StartDate);
            // A start on a quarter's first day opens with the previous quarter's end, e.g. 1 Jan
            // 2020 gives 31 Dec 2019.
            if (this.IsStartPeriod(fin.StartDate))
            {
                start = this.GetDateEndQuarter(fin.StartDate.AddDays(-1));
            }

            periods.AddLast(new LinkedListNode<CPeriod>(this.GetPeriod(fin, start, ePeriods)));
            // The assignment runs before the comparison, so only quarter ends strictly before
            // EndDate are added inside the loop.
            while (fin.EndDate > (start = this.AddMonths(start, 3)))
            {
                periods.AddLast(new LinkedListNode<CPeriod>(this.GetPeriod(fin, start, ePeriods)));
            }

            // An end date inside a quarter becomes the final period itself. An end on a quarter's
            // first day is turned into the preceding quarter end and added only if it is not
            // already last.
            if (!this.IsStartPeriod(fin.EndDate))
            {
                periods.AddLast(new LinkedListNode<CPeriod>(this.GetPeriod(fin, fin.EndDate, ePeriods)));
            }
            else
            {
                start = fin.EndDate.AddDays(-1);
                if (start != periods.Last().Date)
                {
                    periods.AddLast(new LinkedListNode<CPeriod>(this.GetPeriod(fin, start, ePeriods)));
                }
            }

            this.PrintDiagnostic(fin, periods.ToList());
            return periods;
        }

        /// <summary>
        /// Example: start 1 Jan 2018, end 1 Jan 2020 gives 31 Dec 2017, 31 Dec 2018, 31 Dec 2019. A
        /// start of 10 May 2018 opens with 10 May 2018 itself, and an end not on 1 Jan adds the end
        /// date as the final period.
        /// </summary>
        private LinkedList<CPeriod> ReorganizeYearPeriods(CFinAnalysis fin, IList<CPeriod> ePeriods)
        {
            var periods = new LinkedList<CPeriod>();

            // A start on 31 Dec needs no opening period, because the loop below adds that date for
            // the start year.
            if (fin.StartDate.Month != 12 || fin.StartDate.Day != 31)
            {
                periods.AddLast(
                    new LinkedListNode<CPeriod>(
                            this.GetPeriod(fin, fin.StartDate.Day == 1 ? fin.StartDate.AddDays(-1) : fin.StartDate, ePeriods)));
            }

            // Adds 31 Dec for each year from the start year up to but not including the end year,
            // so equal years add none.
            for (int i = 0; i < (fin.EndDate.Year - fin.StartDate.Year); i++)
            {
                DateTime date = new DateTime(fin.StartDate.Year + i, 12, 31);
                periods.AddLast(new LinkedListNode<CPeriod>(this.GetPeriod(fin, date, ePeriods)));
            }

            if (fin.EndDate.Day != 1 || fin.EndDate.Month != 1)
            {
                periods.AddLast(new LinkedListNode<CPeriod>(this.GetPeriod(fin, fin.EndDate, ePeriods)));
            }

            this.PrintDiagnostic(fin, periods.ToList());
            return periods;
        }

        /// <summary>
        /// Writes the step, the analysis range and every computed period date to the debug log.
        /// </summary>
        private void PrintDiagnostic(CFinAnalysis fin, IList<CPeriod> periods)
        {
            _log.DebugFormat("***************************** Reorganize {0} *****************************",
                    fin.Step == FinAnalysisSteps.Quarter ? "quarters" : "years");
            _log.DebugFormat("StartDate: {0}, EndDate: {1}", fin.StartDate.ToShortDateString(), fin.EndDate.ToShortDateString());
            _log.Debug(string.Join(", ", periods.Select(period => period.Date.ToShortDateString()).ToArray()));
            _log.Debug("******************************************************************************************");
        }

        /// <summary>
        /// An existing period is kept when any new period Equals it; AddPeriod returns existing
        /// periods for dates that remain. Before deletion, the removed period is detached from its
        /// analysis and its neighbours' links to it are cleared.
        /// </summary>
        private void DeleteOldPeriods(IList<CPeriod> oldPeriods, LinkedList<CPeriod> newPeriods)
        {
            foreach (CPeriod period in oldPeriods)
            {
                if (newPeriods.FirstOrDefault(p => p.Equals(period)) == null)
                {
                    period.FinAnalysis = null;
                    if (period.Next != null)
                    {
                        period.Next.Prev = null;
                    }

                    if (period.Prev != null)
                    {
                        period.Prev.Next = null;
                    }

                    this.Delete(period);
                }
            }
        }

        /// <summary>
        /// Maps a date to the nearest quarter end by day of year. Days below 45 give 31 Dec of the
        /// previous year; days above 320 are moved a year forward first, so they give 31 Dec of the
        /// same year. For example, 10 Feb (day 41) gives the prior 31 Dec, and 1 Mar (day 60) gives
        /// 31 Mar.
        /// </summary>
        private static DateTime RoundDateToQuarter(DateTime dt)
        {
            if ((dt.DayOfYear < 45) | (dt.DayOfYear > 320))
            {
                if (dt.DayOfYear > 320)
                {
                    dt = dt.AddYears(1);
                }

                return new DateTime(dt.Year - 1, 12, 31);
            }

            if ((dt.DayOfYear >= 45) & (dt.DayOfYear < 136))
            {
                return new DateTime(dt.Year, 3, 31);
            }

            if ((dt.DayOfYear >= 136) & (dt.DayOfYear < 227))
            {
                return new DateTime(dt.Year, 6, 30);
            }

            return new DateTime(dt.Year, 9, 30);
        }

        private CPeriod GetPeriod(CFinAnalysis fin, DateTime date, IList<CPeriod> periods)
        {
            // Delegates to AddPeriod, which looks the analysis's periods up again by date and
            // creates a new one only when none matches.
            return this.AddPeriod(fin, date);
        }

        /// <summary>
        /// Year steps compare calendar years. Quarter steps round both dates with
        /// RoundDateToQuarter and compare year and quarter index (Month - 1) / 3, which is 0 to 3.
        /// For example, 20 Mar and 10 Apr both round to 31 Mar, giving true.
        /// </summary>
        public static bool IsPeriodIsInCurrentStep(DateTime first, DateTime second, FinAnalysisSteps step)
        {
            if (step == FinAnalysisSteps.Year)
            {
                return first.Year == second.Year;
            }

            var firstDate = RoundDateToQuarter(first);
            var secondDate = RoundDateToQuarter(second);
            return firstDate.Year == secondDate.Year && (firstDate.Month - 1) / 3 == (secondDate.Month - 1) / 3;
        }

        public static DateTime GetEndPeriodDate(DateTime date, FinAnalysisSteps step, bool isChangePeriod = false)
        {
            // 1 Jan is returned unchanged unless isChangePeriod is set; otherwise it maps to 31
            // Dec or 31 Mar like any other date.
            if (date.Month == 1 && date.Day == 1 && !isChangePeriod)
            {
                return date;
            }

            if (step == FinAnalysisSteps.Year)
            {
                return new DateTime(date.Year, 12, 31);
            }

            // Each bound is at midnight; the first bound the date does not exceed is returned,
            // e.g. 15 May gives 30 Jun.
            var quarter_1 = new DateTime(date.Year, 3, 31);
            var quarter_2 = new DateTime(date.Year, 6, 30);
            var quarter_3 = new DateTime(date.Year, 9, 30);
            var quarter_4 = new DateTime(date.Year, 12, 31);
			if (date <= quarter_1)
			{
				return quarter_1;
			}
			if (date <= quarter_2)
			{
				return quarter_2;
			}
			if (date <= quarter_3)
			{
				return quarter_3;
			}

			return quarter_4;
        }

        /// <summary>
        /// Returns 1 Jan for year steps, or the first day of the date's quarter, e.g. 15 May gives
        /// 1 Apr.
        /// </summary>
        public static DateTime GetStartPeriodDate(DateTime date, FinAnalysisSteps step)
        {
            if (step == FinAnalysisSteps.Year)
            {
                return new DateTime(date.Year, 1, 1);
            }

            var quarter_1 = new DateTime(date.Year, 1, 1);
            var quarter_2 = new DateTime(date.Year, 4, 1);
            var quarter_3 = new DateTime(date.Year, 7, 1);
            var quarter_4 = new DateTime(date.Year, 10, 1);
            if (date < quarter_2)
            {
                return quarter_1;
            }

            if (date < quarter_3)
            {
                return quarter_2;
            }

            if (date < quarter_4)
            {
                return quarter_3;
            }

            return quarter_4;
        }

        /// <summary>
        /// Sets Prev and Next from the list neighbours. The first node's Prev and the last node's
        /// Next are not touched and keep their earlier values.
        /// </summary>
        internal void SetLinksForPeriods(LinkedList<CPeriod> periods)
        {
            for (LinkedListNode<CPeriod> current = periods.First; current != null; current = current.Next)
            {
                if (current.Previous != null)
                {
                    current.Value.Prev = current.Previous.Value;
                }

                if (current.Next != null)
                {
                    current.Value.Next = current.Next.Value;
                }
            }
        }

        /// <summary>
        /// Добавляет новый период. Если уже есть существующий, возвращает его
        /// </summary>
        /// <param name="finAnalysis"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        internal CPeriod AddPeriod(CFinAnalysis finAnalysis, DateTime date)
        {
            // Matches an existing period by exact date and time equality within this analysis.
            CPeriod period = Home.Instance.PeriodFacade.GetByFinAnalysis(finAnalysis).FirstOrDefault(p => p.Date == date);
            if (period != null)
            {
                return period;
            }

            // A new period gets all factors filled and is saved at once, so it is persisted before
            // the rebuilt list is linked.
            period = new CPeriod { FinAnalysis = finAnalysis, Date = date };
            period.FillAllFactors();
            Home.Instance.PeriodFacade.Save(period);
            return period;
        }

        /// <summary>
        /// Builds a new analysis from the arguments and saves it through FinAnalizFacade; the saved
        /// object is returned.
        /// </summary>
        public CFinAnalysis SaveFinAnalysis(CParty deptor, string name, FactorUnits unit, FinAnalysisSteps step, DateTime start, DateTime end)
        {
            var fin = new CFinAnalysis();
            fin.Deptor = deptor;
            fin.Name = name;
            fin.FactorUnit = unit;
            fin.Step = step;
            fin.StartDate = start;
            fin.EndDate = end;

            Home.Instance.FinAnalizFacade.Save(fin);
            return fin;
        }

        public CFinAnalysis SaveFinAnalysis(
            CParty deptor,
            string name,
            FactorUnits unit,
            FinAnalysisSteps step,
            DateTime start,
            DateTime end,
            Guid finId)
        {
            CFinAnalysis fin = new CFinAnalysis();
            fin.Deptor = deptor;
            fin.Name = name;
            fin.FactorUnit = unit;
            fin.Step = step;
            fin.StartDate = start;
            fin.EndDate = end;

            // Same as the overload above, except finId is passed on to the Save call.
            Home.Instance.FinAnalizFacade.Save(fin, finId);
            return fin;
        }

        protected override void PreDelete(BaseObject obj)
        {
            // Objects other than CFinAnalysis need no cleanup here.
            if (!(obj is CFinAnalysis))
            {
                return;
            }

            // Each period's factor values are deleted before the period itself, so no value is
            // left pointing at a deleted period.
            foreach (var period in Home.Instance.PeriodFacade.GetByFinAnalysis((CFinAnalysis)obj))
            {
                foreach (var factor in Home.Instance.FactorValuesFacade.GetByPeriod(period))
                {
                    Home.Instance.FactorValuesFacade.Delete(factor);
                }

                Home.Instance.PeriodFacade.Delete(period);
            }
        }

        /// <summary>
        /// Returns all analyses whose Deptor equals the given party.
        /// </summary>
        public IList<CFinAnalysis> GetByDeptor(CParty deptor)
        {
            return
                this.Session.CreateCriteria(typeof(CFinAnalysis))
                    .Add(Restrictions.Eq("Deptor", deptor))
                    .List<CFinAnalysis>();
        }

        public IList<CFinAnalysis> GetFinAnalysisForPFinAnalysisList()
        {
            // The left join also returns analyses with no matching party, and the column order
            // must match the indexes read in TransformTuple.
            return this.Session.CreateSQLQuery(@"select fa.Id, fa.Name, fa.StartDate, fa.EndDate, fa.BankrupsyJson, p.Id, p.ShortName
            from FinAnalysis fa left join Parties p on fa.DeptorId = p.Id")
                .SetResultTransformer(new FinAnalyzeTransformer())
                .List<CFinAnalysis>();
        }

        /// <summary>
        /// TransformList returns the rows unchanged. Each tuple becomes a lightweight CFinAnalysis
        /// holding only the selected columns.
        /// </summary>
        private class FinAnalyzeTransformer : NHibernate.Transform.IResultTransformer
        {
            public IList TransformList(IList collection)
            {
                return collection;
            }

            public object TransformTuple(object[] tuple, string[] aliases)
            {
                var fa = new CFinAnalysis();
                try
                {
                    // If any conversion throws, for example when a row has no party, the message
                    // is written to the console and the partly filled object is still returned.
                    fa.Id = new Guid(tuple[0].ToString());
                    fa.Name = tuple[1].ToString();
                    fa.StartDate = Convert.ToDateTime(tuple[2]);
                    fa.EndDate = Convert.ToDateTime(tuple[3]);
                    fa.Deptor = new CParty();
                    // A null JSON column becomes the string "empty" rather than null.
                    fa.BankrupsyJson = tuple[4] != null ? tuple[4].ToString() : "empty";
                    fa.Deptor.Id = new Guid(tuple[5].ToString());
                    fa.Deptor.Name = tuple[6].ToString();
                    // CompanyName copies the party's short name for list display.
                    fa.CompanyName = fa.Deptor.Name;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                return fa;
            }
        }

        /// <summary>
        /// Loads every analysis without filtering.
        /// </summary>
        public IList<CFinAnalysis> GetAll()
        {
            return this.Session.CreateCriteria(typeof(CFinAnalysis)).List<CFinAnalysis>();
        }

        /// <summary>
        /// Takes the series stored under name, so a missing key throws KeyNotFoundException. It
        /// converts the series to report periods, renders one chart image into supportFolderName
        /// and returns the markup tag for it.
        /// </summary>
        public string GetGraph(Dictionary<string, IList<ComplexFactorValue>> factors, string name, string supportFolderName)
        {
            StringBuilder res = new StringBuilder();
            GALRIRIX.ReportGeneration.Utils.Period[] prds = factors[name].Select(p => new GALRIRIX.ReportGeneration.Utils.Period() { Date = p.Date, Value = p.Value }).ToArray();

            List<GALRIRIX.ReportGeneration.Utils.PeriodList> lsts = new List<GALRIRIX.ReportGeneration.Utils.PeriodList>();
            lsts.Add(new GALRIRIX.ReportGeneration.Utils.PeriodList(prds.ToList()));
            res.Append(GALRIRIX.ReportGeneration.Utils.ImageUtils.CreateImageTag(GALRIRIX.ReportGeneration.Utils.ImageUtils.CreateImage(lsts, supportFolderName, name, ""), supportFolderName));

            return res.ToString();
        }

        public Dictionary<string, IList<ComplexFactorValue>> GetFactorValues(CFinAnalysis fin)
        {
            // Loads the analysis's periods and passes them to the overload below.
            IList<CPeriod> periods = Home.Instance.PeriodFacade.GetByFinAnalysis(fin);
            return this.GetFactorValues(periods);
        }

        /// <summary>
        /// Visits periods in date order and appends one value per complex factor. Each list is
        /// therefore date-sorted and holds one entry per period, and no periods yield an empty
        /// dictionary. Values are converted from decimal to double.
        /// </summary>
        public Dictionary<string, IList<ComplexFactorValue>> GetFactorValues(IList<CPeriod> periods)
        {
            Dictionary<string, IList<ComplexFactorValue>> factors = new Dictionary<string, IList<ComplexFactorValue>>();
            foreach (CPeriod t_period in periods.OrderBy(p => p.Date))
            {
                foreach (ComplexFactorInfo t_factor in CPeriod.ComplexFactors)
                {
                    if (!factors.ContainsKey(t_factor.Property))
                    {
                        factors.Add(t_factor.Property, new List<ComplexFactorValue>());
                    }

                    factors[t_factor.Property].Add(new ComplexFactorValue() { Date = t_period.Date, Value = (double)t_period.ComplexFactor(t_factor.Property) });
                }
            }

            return factors;
        }

        public FinAnalysisOutputs GenerateOutputs(IList<CPeriod> periods)
        {
            // Wraps the per-factor series built by GetFactorValues for the given periods.
            return new FinAnalysisOutputs(this.GetFactorValues(periods));
        }
    }
}
