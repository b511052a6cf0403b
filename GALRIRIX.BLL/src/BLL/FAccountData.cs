/*
 * Reads and writes account records through the inherited Session. GetAll lists every CAccountData
 * through an unfiltered criteria query, and Save hands the record to the base class.
 */
using System.Collections.Generic;
using NHibernate;

namespace GALRIRIX.BLL
{
    public class FAccountData : BaseFacade
    {
        public FAccountData( Home home ) : base( home )
        {
        }

        public IEnumerable<CAccountData> GetAll()
        {
            return Session.CreateCriteria<CAccountData>().List<CAccountData>();
        }

        public void Save( CAccountData accountData )
        {
            base.Save( accountData );
        }
    }
}
