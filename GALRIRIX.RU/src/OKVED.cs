/*
 * Looks up rows in the okved table of an Access/Jet database file through OLE DB. The constructor
 * checks the path and opens one connection, which stays open for the object's lifetime and is
 * shared by both queries. Each query returns the first two columns of its rows as key/value pairs.
 * Dispose closes the connection.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.IO;

namespace GALRIRIX.RU {
    public class OKVED : IDisposable {
        OleDbConnection _connection = null;
        string _DbPath = string.Empty;

        /// <summary>
        /// With the default empty path the constructor throws, so a real file path must be passed.
        /// </summary>
        public OKVED(string dbPath = "") {
            if (String.IsNullOrEmpty(dbPath)) {
                throw new Exception("Путь до базы данных пустой");
            }
            if (!File.Exists(dbPath)) {
                throw new Exception(string.Format("Файла с указанным путем не существует ({0})", dbPath));
            }
            _DbPath = dbPath;
            InitConnection();
        }

        private void InitConnection() {
            // Share Deny None lets other processes keep the same file open while this connection
            // uses it.
            string dataSource = String.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Mode=Share Deny None;", _DbPath);
            _connection = new OleDbConnection(dataSource);
            _connection.Open();
        }

        public KeyValuePair<string, string>? GetOKVEDByCode(string code) {
            using (OleDbCommand command = _connection.CreateCommand()) {
                command.CommandText = "SELECT * FROM okved WHERE code = ?";
                // OLE DB binds by position to the ? placeholder, so the name is empty; the code is
                // trimmed, so " 01.1 " matches "01.1".
                command.Parameters.Add(string.Empty, OleDbType.VarWChar, 255).Value = code.Trim();
                using (IDataReader reader = command.ExecuteReader()) {

                    if (reader != null && reader.Read()) {
                        return new KeyValuePair<string, string>(reader[0].ToString(), reader[1].ToString());
                    }
                }
            }

            return null;
        }

        public Dictionary<string, string> GetAllOkveds() {
            using (OleDbCommand command = _connection.CreateCommand()) {
                command.CommandText = "SELECT * FROM okved";
                command.Parameters.Add(string.Empty, OleDbType.VarWChar, 255);
                using (IDataReader reader = command.ExecuteReader()) {

                    // An empty table gives null, not an empty dictionary; a repeated first-column
                    // value makes Add throw.
                    if (reader != null && reader.Read()) {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        do {
                            dict.Add(reader[0].ToString(), reader[1].ToString());
                        } while (reader.Read());
                        return dict;
                    }
                }
            }
            return null;
        }

        public void Dispose() {
            CloseConnection();
        }

        public void CloseConnection() {
            try {
                // Only an open connection is closed, and any error is swallowed, so repeated calls
                // and Dispose do not throw.
                if (_connection != null && _connection.State == ConnectionState.Open) {
                    _connection.Close();
                }
            } catch { }
        }
    }
}
