/*
 * Data access for CPeriod: lists the periods of a financial analysis in date order, counts all
 * periods, finds one by Id, and clears a period's analysis link in PreDelete. Also defines a
 * comparer that orders periods by Date and a result transformer that builds light CFinAnalysis
 * objects from projection rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;

namespace GALRIRIX.BLL {
    internal class CFinAnalysisResultTransformer_PFinAnalysisList : NHibernate.Transform.IResultTransformer {
        
        /// <summary>
        /// The list is returned unchanged; each element has already been built by TransformTuple.
        /// </summary>
        public IList TransformList(IList collection) {
            return collection;
        }
        
        /// <summary>
        /// Expects columns in this order: id, name, start date, end date, debtor name, debtor id; a
        /// column of another type makes the cast throw.
        /// </summary>
        public object TransformTuple(object[] tuple, string[] aliases) {
            CFinAnalysis finAnalysis = new CFinAnalysis() {
                Id = (Guid)tuple[0],
                Name = tuple[1].ToString(),
                StartDate = (DateTime)tuple[2],
                EndDate = (DateTime)tuple[3],
                Deptor = new CParty(tuple[4].ToString()) { Id = (Guid)tuple[5] }
            };
            return finAnalysis;
        }

    }

    public class PeriodComparator : IComparer, IComparer<CPeriod> {

        public int Compare(object x, object y) {
            // An argument that is not a CPeriod becomes null, and the typed overload then throws
            // when it reads Date.
            return Compare(x as CPeriod, y as CPeriod);
        }

        public int Compare(CPeriod x, CPeriod y) {
            // An earlier Date sorts first, and equal dates compare as 0.
            return DateTime.Compare(x.Date, y.Date);
        }

    }

    /// <summary>
    /// DAO layer of CPeriod BLL entity
    /// </summary>
    public class FPeriod : BaseFacade {
    
        public FPeriod(Home home) : base(home) {
        }

        /// <summary>
        /// Возвращает периоды финанализа, упорядоченные по дате
        /// </summary>
        public IList<CPeriod> GetByFinAnalysis(CFinAnalysis finAnalysis) {
            return Session.CreateCriteria(typeof(CPeriod))
                .Add(Restrictions.Eq("FinAnalysis", finAnalysis))
                .AddOrder(Order.Asc("Date"))
                .List<CPeriod>();        
        }

        public int AllCount() {
            // RowCount returns a boxed int, which this cast unboxes.
            return (int)Session.CreateCriteria(typeof(CPeriod))
                .SetProjection(Projections.RowCount())
                .UniqueResult();
        }

        /// <summary>
        /// Перед удалением периода удаляем ссылку объект на финанализ
        /// </summary>
        /// <param name="obj">удаляемый объект</param>
        protected override void PreDelete(BaseObject obj) {
            // Clearing FinAnalysis detaches the period from its analysis before removal; objects
            // of other types are left as they are.
            CPeriod period = obj as CPeriod;
            if (period != null)
                period.FinAnalysis = null;
        }

        public CPeriod GetPeriodById(Guid id) {
            IList<CPeriod> periods = Session.CreateCriteria(typeof(CPeriod))
                .Add(Restrictions.Eq("Id", id)).List<CPeriod>();
            // Yields null when no period has this Id.
            return periods.FirstOrDefault();
        }

	}
}
