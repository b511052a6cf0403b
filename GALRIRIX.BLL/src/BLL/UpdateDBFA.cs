/*
 * Database updater for this product that adds nothing of its own: the constructor passes path,
 * name, type, password, backup prefix, target version, script list and home unchanged to UpdateDB.
 */
using System.Collections.Generic;

namespace GALRIRIX.BLL
{
    public class UpdateDBFA : UpdateDB
    {
        public UpdateDBFA(string dbPath, string dbName, string dbType, string dbPassword, string backupPrefix, 
            CSystemInfo toVersion, IEnumerable<ScriptUpdateDB> listUpdates, BaseHome home) :
            base(dbPath, dbName, dbType, dbPassword, backupPrefix, toVersion, listUpdates, home)
        { }
    }
}
