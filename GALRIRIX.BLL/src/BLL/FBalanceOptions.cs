/*
 * Reads balance options through the NHibernate session and looks one up by name, filtering in
 * memory after every stored option has been fetched.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;

namespace GALRIRIX.BLL
{
    public class FBalanceOptions : BaseFacade
    {
        public FBalanceOptions(Home home) : base(home)
        {

        }

        public IEnumerable<CBalanceOption> GetAll()
        {
            ICriteria criteria = Session.CreateCriteria<CBalanceOption>();
            return criteria.List<CBalanceOption>();
        }

        public CBalanceOption GetByName(string name)
        {
            // The short names "Полный" and "Упрощенный" are expanded to the stored full names
            // before matching; any other name is compared exactly as given, and no match yields
            // null.
            if (name == "Полный")
                name = "Полный баланс";
            if (name == "Упрощенный")
                name = "Упрощенный баланс";
            return GetAll().Where(balance => balance.Name == name).FirstOrDefault();
        }

        public void GetBalancesFromRosstat()
        {
        }        
    }
}
