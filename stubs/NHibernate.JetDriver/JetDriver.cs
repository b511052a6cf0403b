// Stand-in for NHibernate.JetDriver's JetDriver (OLE DB to MS Access), named by GALRIRIX.BLL.BaseHome for the
// database type "access": it opens the file named by the Jet connection string's Data Source as an SQLite
// database (Microsoft.Data.Sqlite over the system libsqlite3). The Jet password and options are not used.
// Guids are bound as text, so they read back as strings (FFinAnaliz parses them from its list query). As with Jet,
// result columns of the same name stay apart: columns without an alias are named TABLE.COLUMN.
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using NHibernate.SqlTypes;

namespace NHibernate.JetDriver
{
    public class JetDriver : NHibernate.Driver.DriverBase
    {
        static JetDriver()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
        }

        public override DbConnection CreateConnection()
        {
            return new JetConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqliteCommand();
        }

        public override bool UseNamedPrefixInSql { get { return true; } }

        public override bool UseNamedPrefixInParameter { get { return true; } }

        public override string NamedPrefix { get { return "@"; } }

        public override bool SupportsMultipleOpenReaders { get { return false; } }

        protected override void InitializeParameter(DbParameter dbParam, string name, SqlType sqlType)
        {
            base.InitializeParameter(dbParam, name, sqlType);
            if (sqlType.DbType == DbType.Guid)
                dbParam.DbType = DbType.String;
        }

        /// <summary>
        /// Takes a Jet (OLE DB) connection string and keeps its Data Source, opened read-write (not created).
        /// </summary>
        private class JetConnection : SqliteConnection
        {
            public override string ConnectionString
            {
                get { return base.ConnectionString; }
                set
                {
                    var jet = new DbConnectionStringBuilder { ConnectionString = value };
                    var sqlite = new SqliteConnectionStringBuilder { Mode = SqliteOpenMode.ReadWrite };
                    if (jet.ContainsKey("Data Source"))
                        sqlite.DataSource = (string)jet["Data Source"];
                    base.ConnectionString = sqlite.ToString();
                }
            }

            public override void Open()
            {
                base.Open();
                using (var command = CreateCommand())
                {
                    command.CommandText = "PRAGMA short_column_names = 0; PRAGMA full_column_names = 1;";
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
