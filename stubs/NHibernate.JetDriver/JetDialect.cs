// Stand-in for NHibernate.JetDriver's JetDialect (MS Access), named by GALRIRIX.BLL.BaseHome for the database
// type "access": the database file is an SQLite file here, so the dialect is NHibernate's SQLite dialect.
using System.Collections.Generic;
using System.Data.Common;
using NHibernate.Dialect.Schema;

namespace NHibernate.JetDriver
{
    public class JetDialect : NHibernate.Dialect.SQLiteDialect
    {
        public override IDataBaseSchema GetDataBaseSchema(DbConnection connection)
        {
            return new Schema(connection, this);
        }

        /// <summary>
        /// Microsoft.Data.Sqlite has no GetSchema collections: the dialect's own keywords stand.
        /// </summary>
        private class Schema : SQLiteDataBaseMetaData
        {
            public Schema(DbConnection connection, NHibernate.Dialect.Dialect dialect) : base(connection, dialect) { }

            public override ISet<string> GetReservedWords()
            {
                return new HashSet<string>();
            }
        }
    }
}
