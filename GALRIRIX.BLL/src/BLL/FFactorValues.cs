using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;

namespace GALRIRIX.BLL {
    public class FFactorValues : BaseFacade {

        public FFactorValues(Home home) : base(home) {
        }

        /// <summary>
        /// Возвращает значения факторов периода
        /// </summary>
        public IList<CFactorValue> GetByPeriod(CPeriod period) {
            return Session.CreateCriteria(typeof(CFactorValue))
                .Add(Restrictions.Eq("Period", period))
                .List<CFactorValue>();        
        }

        /// <summary>
        /// Перед удалением значения фактора удаляем ссылку объект на переменные периода
        /// </summary>
        /// <param name="obj">удаляемый объект</param>
        protected override void PreDelete(BaseObject obj) {
            CFactorValue factorvalue = obj as CFactorValue;
            if (factorvalue != null)
                factorvalue.Period = null;
        }

	}

}
