/*
 * Facade over NHibernate for CParty records. Each query helper builds a criteria on the facade's
 * Session and returns a list, and several of them sort by Name in memory after loading. Deletion
 * goes through IsDeletable, which collects one message line for each financial analysis that uses
 * the party. CanDelete returns that text through an out parameter. Delete accepts only CParty
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NHibernate;
using NHibernate.Criterion;

namespace GALRIRIX.BLL
{
	/// <summary>
	/// Facade for handling partys members
	/// </summary>
	public class FParty : BaseFacade
	{
        public const string MSG_ERROR_CHANGE_MANAGER_BLANK = "Ошибка смены бланка письма для управляющего";
        public const string MSG_WARN_MANAGER_ALREADY_EXIST = "Арбитражный управляющий уже существует, нельзя добавить еще одного управляющего.";
        public const string MSG_WARN_MANAGER_SINGLE = "В текущей версии программы можно создать только одного арбитражного управляющего. После добавления управляющего нельзя будет удалить.";

        #region Внутренняя работа
		internal FParty(BaseHome home) : base(home) {}

	    /// <summary>
	    /// The join is added to the criteria passed in, so callers may ignore the return value.
	    /// Being an inner join, it drops parties that have no tags.
	    /// </summary>
	    private ICriteria JoinTags(ICriteria criteria)
        {
            return criteria.CreateCriteria("Tags", NHibernate.SqlCommand.JoinType.InnerJoin);
        }

        #region GetListMethods
        /// <summary>
        /// Получить данные об организациях по идентификаторам
        /// </summary>
        /// <param name="guids">лист идентификаторов</param>
        /// <returns>Лист организаций</returns>
        public IList<CParty> GetByListGuids(List<Guid> guids)
        {
            var criteria = Session.CreateCriteria<CParty>();
            criteria.Add(Restrictions.In("Id", guids));
            // Ordering by Name happens in memory after the query has returned, not in SQL.
            return criteria.List<CParty>().OrderBy(p => p.Name).ToList();
        }

		/// <summary>
		/// Get sorted list of CParty
		/// </summary>
		/// <returns>IList</returns>
		private IList<CParty> _GetSortedPartyList(Type partyType, bool join_tags = false)
		{
			ICriteria criteria = this.Session.CreateCriteria(partyType);
            if (join_tags)
                JoinTags(criteria);

			return criteria.List<CParty>().OrderBy(p => p.Name).ToList();
		}

        /// <summary>
        /// получить список всех объектов указанного класса
        /// </summary>
        public virtual IList<T> GetAllByType<T>()
        {
            // Unlike the CParty helpers, this returns rows in whatever order the query yields,
            // with no sorting.
            ICriteria criteria = this.Session.CreateCriteria(typeof(T));            
            return criteria.List<T>();
        }

		/// <summary>
		/// Get all CParty
		/// </summary>
		/// <returns>IList</returns>
		public IList<CParty> GetAll()
		{
            // Same as GetAll(false): every party, sorted by Name, without the tag join.
            return GetAll(false);
		}

        /// <summary>
        /// Get all CParty
        /// </summary>
        /// <returns>IList</returns>
        public IList<CParty> GetAll(bool join_tags)
        {
            return this._GetSortedPartyList(typeof(CParty), join_tags);
        }
		
		/// <summary>
		/// Get all CParty
		/// </summary>
		/// <returns>IList</returns>
		public IList<CParty> GetAllOrganizations()
		{			
			// Produces the same list as GetAll(false).
			return this._GetSortedPartyList(typeof(CParty));
		}

        /// <summary>
        /// Get CParty with selected self
        /// </summary>
        /// <returns>IList</returns>
        public IList<CParty> GetBySelf(CParty party)
        {
            ICriteria criteria = this.Session.CreateCriteria(typeof(CParty));            
            // Compares the Self association with the given party, so the result is every party
            // whose Self refers to it.
            criteria.Add(Restrictions.Eq("Self", party));
            return criteria.List<CParty>();
        }

		/// <summary>
		/// Get CParty with selected INN
		/// </summary>
		/// <returns>IList</returns>
		public IList<CParty> GetByINN(string inn)
		{
			ICriteria criteria = this.Session.CreateCriteria(typeof(CParty));
			// An exact match on INN. Several parties can share a value, so the result is a list
			// and may be empty.
			criteria.Add(Restrictions.Eq("INN", inn));
			return criteria.List<CParty>();
		}

		/// <summary>
		/// Get Organization with selected name
		/// </summary>
		/// <returns>IList</returns>
		public IList<CParty> GetOrganizationsByName(string name)
		{
			ICriteria criteria = this.Session.CreateCriteria(typeof(CParty));
			// An exact, whole-string match on Name, not a substring search.
			criteria.Add(Restrictions.Eq("Name", name));
			return criteria.List<CParty>();
		}

		/// <summary>
		/// Get CParty with selected BIK
		/// </summary>
		/// <returns>IList</returns>
		public IList<CParty> GetByBIK(string bik)
		{
			ICriteria criteria = this.Session.CreateCriteria(typeof(CParty));
			criteria.Add(Restrictions.Eq("BIK", bik));
			return criteria.List<CParty>();
		}
        #endregion

        #region DeleteMethods
        public bool CanDelete(CParty obj, out string error_message_delete)
        {
            // IsDeletable fills _errorMessageDelete as a side effect. The value is read right
            // after the call, so this order must be kept.
            bool res = this.IsDeletable(obj);
            error_message_delete = this._errorMessageDelete;
            return res;
        }

        protected override bool IsDeletable(BaseObject obj)
        {
            CParty party = obj as CParty;

            StringBuilder error_message = new StringBuilder();

            // Every financial analysis whose debtor is this party adds one line. For example, two
            // analyses give two lines, each ending in CRLF.
            IList<CFinAnalysis> analysises = this._home.FinAnalizFacade.GetByDeptor(party);
            if (analysises.Count > 0)
            {
                foreach (var analisys in analysises)
                {
                    error_message.AppendFormat("Предприятие '{0}' используется в финанализе: '{1}'.\r\n", party.Name, analisys.Name);
                }
            }

            // The text is kept on the facade so that CanDelete can hand it back after the check.
            // The party is deletable only when the text is empty.
            this._errorMessageDelete = error_message.ToString();
            return this.ErrorMessageDelete == string.Empty;
        }

        public override void Delete(BaseObject obj)
        {
            // Any other type is rejected with BLLException before the base delete runs.
            if (!(obj is CParty))
                throw new BLLException("FParty can delete only objects of type CParty");

            base.Delete(obj as CParty);
        }
        #endregion

        private System.Collections.IList GetCounts()
        {
            // HQL's special class property groups parties by mapped subclass. Each row is an
            // object array holding the class and its count.
            return this.Session
                .CreateQuery("select party.class, count(party.Id) from CParty party group by party.class")
                .List();
        }
        #endregion

        /// <summary>
        /// get by ID
        /// </summary>
        /// <param name="id">Guid</param>
        /// <returns>BaseObject</returns>
        public override BaseObject GetById(Guid id)
        {
            // Looks the record up as a CParty and returns it typed as BaseObject.
            return base.GetById<CParty>(id);
        }
    }
}
