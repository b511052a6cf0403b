/*
 * Holds a database update entry as three values that the constructor sets once and that are only
 * read afterwards: a source version, a target version and a script name.
 */
namespace GALRIRIX.BLL
{
    public class ScriptUpdateDB
    {
        #region generic
        private CSystemInfo _fromVersion;
        public CSystemInfo FromVersion
        {
            get { return _fromVersion; }
        }

        private CSystemInfo _toVersion;
        public CSystemInfo ToVersion
        {
            get { return _toVersion; }
        }

        private string _nameScript;
        public string NameScript
        {
            get { return _nameScript; }
        }
        #endregion

        public ScriptUpdateDB(CSystemInfo fromVersion, CSystemInfo toVersion, string nameScript)
        {
            _fromVersion = fromVersion;
            _toVersion = toVersion;
            _nameScript = nameScript;
        }
    }
}
