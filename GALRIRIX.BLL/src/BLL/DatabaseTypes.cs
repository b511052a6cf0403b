/*
 * Maps a database type key to a connection string and resolves the full path of the database file;
 * the two string constants are the only keys the switches recognise.
 */
using System;
using System.IO;

namespace GALRIRIX.BLL
{
    public sealed class DatabaseTypes
    {
        public const string MSAccess = "access";

        public const string MSSQLCE = "sqlce";
        
        public static string AccessConnectionString(string file, string db, string user, string passwd)
        {
            // Fills the Jet 4.0 provider string with db as the data source and passwd as the
            // database password, and sets an encrypted database of engine type 5.
            return String.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={1};Jet OLEDB:Database Password=\"{3}\";Jet OLEDB:Engine Type=5;Jet OLEDB:Encrypt Database=True;", file, db, user, passwd);
        }

        public static string MSSQLCEConnectionString(string file, string db, string user, string passwd)
        {
            return String.Format("Data Source={1};", file, db, user, passwd);
        }

        /// <summary>
        /// Dispatches on the type key; any other key, including an empty string, throws.
        /// </summary>
        public static string GetConnectionString(string type, string file, string db, string user, string passwd)
        {
            switch (type)
            {
                case MSAccess: return AccessConnectionString(file, db, user, passwd);
                case MSSQLCE: return MSSQLCEConnectionString(file, db, user, passwd);
                default:
                    throw new Exception("Не задан тип базы данных");
            }
        }

        public static string GetFullName(string Path, string type, string dbName)
        {
            // Only an empty string selects the defaults, the current directory and the Access
            // type; an unknown type returns the folder without the file name.
            if (Path == String.Empty) Path = Environment.CurrentDirectory;
            if (type == String.Empty) type = MSAccess;
            switch (type)
            {
                case MSAccess: return System.IO.Path.Combine(Path, dbName);
                case MSSQLCE: return System.IO.Path.Combine(Path, dbName);
                default: return Path;
            }
        }
    }
}
