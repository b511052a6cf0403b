/*
 * Updates a database file in the background by copying it to a temporary file, running a chain of
 * embedded SQL scripts on that copy, backing up the original and then copying the updated file
 * over it. OnDoWork drives DoUpdate, which calls these steps in that order. Each step reports
 * through UpdateReport and advances the shared _curProgress counter. GetUpdates links scripts from
 * the version that home held at construction up to the target version, and ExecSQLScript splits
 * each script resource into statements that run over one OleDb connection. Any failure is logged
 * and reported as progress messages rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GALRIRIX.UIBase;
using System.Data.OleDb;
using log4net;
using System.IO;
using System.IO.Compression;
namespace GALRIRIX.BLL
{
  public class UpdateDB : BackgroundWorker
  {
    protected static ILog _log = log4net.LogManager.GetLogger(typeof(UpdateDB));

    private IEnumerable<ScriptUpdateDB> _listUpdates;
    /// <summary>
    /// Running percentage shared by all steps: each step reports it when it starts and adds its
    /// block weight only after it succeeds.
    /// </summary>
    private int _curProgress;
    private CSystemInfo _fromVersion;
    private CSystemInfo _toVersion;
    private BaseHome _home;
    private string _dirBase = string.Empty;
    private string _dbName = string.Empty;
    private string _dbType = string.Empty;
    private string _dbPassword = string.Empty;
    public string BackupPrefix { get; private set; }

    private string DirBackup
    {
      get { return Path.Combine(_dirBase, @"Резервные копии"); }
    }

    private string FileTempDB
    {
      get { return Path.Combine(_dirBase, "_tempDB"); }
    }

    /// <summary>
    /// dbName is used as the full path of the database file, while dbPath is only the directory for
    /// the backup folder and the temporary file. The starting version is read from home.SystemInfo
    /// here, not when the work runs.
    /// </summary>
    public UpdateDB(string dbPath, string dbName, string dbType, string dbPassword, string backupPrefix, CSystemInfo toVersion, IEnumerable<ScriptUpdateDB> listUpdates, BaseHome home)
    {
      // ReportProgress throws InvalidOperationException unless this is true, and every step
      // reports through it.
      WorkerReportsProgress = true;
      WorkerSupportsCancellation = false;
      _dirBase = dbPath;
      _dbName = dbName;
      _dbType = dbType;
      _dbPassword = dbPassword;
			BackupPrefix = backupPrefix;
      _fromVersion = home.SystemInfo;
      _toVersion = toVersion;
      _home = home;
      _listUpdates = listUpdates;
    }

    /// <summary>
    /// The catch keeps exceptions out of BackgroundWorker, so RunWorkerCompleted sees no Error; the
    /// failure reaches the caller only as progress messages.
    /// </summary>
    protected override void OnDoWork(DoWorkEventArgs e)
    {
      base.OnDoWork(e);
      try
      {
        _curProgress = 0;
        OnBegin();
        DoUpdate();
        OnFinish();
      }
      catch (Exception ex)
      {
        OnFinishError(ex.Message, ex);
      }
    }
    #region Update database
   
    private void OnBegin()
    {
      UpdateReport(0, "Запуск обновления базы данных...");
			UpdateReport(0, "");
    }

    private void OnFinish()
    {
			UpdateReport(100, "");
			UpdateReport(100, "Обновление базы данных завершено.");
    }

    private void OnFinishError(string message, Exception ex)
    {
    	_log.Error(message, ex);
			UpdateReport(100, "");
			UpdateReport(100, message);
			UpdateReport(100, "ВНИМАНИЕ! Произошла ошибка. База данных не обновлена!");
    }
    
    /// <summary>
    /// Every message goes both to the log at Info level and to ProgressChanged; an empty message
    /// serves as a blank separator line.
    /// </summary>
    private void UpdateReport(int progress, string message)
    {
    	_log.Info(message);
    	this.ReportProgress(progress, message);
    }
    #region DoUpdate
    /// <summary>
    /// The read-only check comes before anything is touched. The scripts run only on the copy, and
    /// the original is backed up and overwritten only after they all succeed, so a script error
    /// leaves the original file unchanged. An exception from any step skips every later step,
    /// including removing the temporary file. The block weights 10, 70, 10 and 10 add up to 100.
    /// </summary>
    private void DoUpdate()
    {
      FileAttributes attributes = File.GetAttributes(_dbName);
      if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
      {
        throw new Exception("Файл базы данных не может быть обновлен, так у него установлены права только для чтения.");
      }
      _home.CloseMainSession();
      //все делаем на временной базе
      MakeTempDB(10);
      RunUpdateOnTempDB(70, _fromVersion, _toVersion);
      BackupOriginalDB(10, DirBackup, _dbName);
      ReplaceDB(10);
      DeleteTempDB();
    }
    #endregion
    #region Local Methods

    protected virtual void UpdateInternal(ScriptUpdateDB upd, OleDbConnection conn)
    { }

    private string FormatGuid(Guid guid) { return guid.ToString("B"); }
    private string FormatDate(DateTime value) { return (value == DateTime.MinValue) ? string.Empty : value.ToShortDateString(); }
    private string FormatDateTimeShort(DateTime value) { return (value == DateTime.MinValue) ? string.Empty : value.ToString("G"); }
    private Guid GetGuid(object value) { return (value is DBNull) ? Guid.Empty : new Guid(value.ToString()); }
    private decimal GetDecimal(object value) { return (value is DBNull) ? decimal.Zero : decimal.Parse(value.ToString()); }
    private DateTime GetDate(object value) { return (value is DBNull) ? DateTime.MinValue : DateTime.Parse(value.ToString()); }
    private void MakeTempDB(int blockProgress)
    {
			UpdateReport(_curProgress, "Копирование базы данных во временную базу");
      
      try
      {
        File.Copy(_dbName, FileTempDB, true);
        _curProgress += blockProgress;
      }
      catch (Exception ex)
      {
        throw new Exception(string.Format("Ошибка при копировании базы во временную базу '{0}'", FileTempDB), ex);
      }
    }

    private void BackupOriginalDB(int blockProgress, string dirBackup, string fileName)
    {
			UpdateReport(_curProgress, "Копирование старой базы данных в Резервные копии");
			string fileBackup = "";
      try
      {
        DateTime now = NowProvider.Instance.Now;
        // Each date part except the year is padded to two digits, so a month of 3 and an hour of 9
        // give "03" and "09" in a name like prefix_YYYY-03-DD_09-MM-SS.data.
        string fileNameBackup = string.Format("{0}_{1}-{2}-{3}_{4}-{5}-{6}.data", BackupPrefix, now.Year, now.Month.ToString().PadLeft(2, '0'), now.Day.ToString().PadLeft(2, '0'),
                                                                                   now.Hour.ToString().PadLeft(2, '0'), now.Minute.ToString().PadLeft(2, '0'),
                                                                                   now.Second.ToString().PadLeft(2, '0'));
        if(!Directory.Exists(dirBackup))
        {
          Directory.CreateDirectory(dirBackup);
        }
        fileBackup = Path.Combine(dirBackup, fileNameBackup);
        File.Copy(fileName, fileBackup);
        _curProgress += blockProgress;
      }
      catch (Exception ex)
      {
        // fileBackup stays empty if the failure happens before the path is built, for example
        // while creating the folder.
        throw new Exception(string.Format("Ошибка при копировании старой базы в backup '{0}'", fileBackup), ex);
      }
    }

    private void ReplaceDB(int blockProgress)
    {
			UpdateReport(_curProgress, "Переносим обновленную базу на место старой");

      try
      {

        // Overwrites the original in place, with the updated copy as the source.
        File.Copy(FileTempDB, _dbName, true);
        _curProgress += blockProgress;
      }
      catch (Exception ex)
      {

        throw new Exception("Ошибка при переносе обновленной базы на место старой", ex);
      }
    }

    private void DeleteTempDB()
    {
			UpdateReport(_curProgress, "Удаляем временный файл с базой данных");

      try
      {
        // Failures here are only logged, so an update that has already replaced the database is
        // still reported as finished.
        if(File.Exists(FileTempDB)){
          File.Delete(FileTempDB);
        }
      }
      catch (Exception ex)
      {

        _log.Error("Ошибка при удалении временного файла", ex);
      }
    }

    private void RunUpdateOnTempDB(int blockProgress, CSystemInfo fromVersion, CSystemInfo toVersion)
    {
			UpdateReport(_curProgress, "Запуск обновления");

      // The connection targets the temporary copy, never _dbName.
      using (OleDbConnection conn = new OleDbConnection(DatabaseTypes.GetConnectionString(_dbType, string.Empty, FileTempDB, string.Empty, _dbPassword)))
      {
        try
        {
          conn.Open();
          List<ScriptUpdateDB> listUpdates = GetUpdates(fromVersion, toVersion);
          // The 70-point block is split evenly by integer division, so 3 scripts give 23 points
          // each. The list always holds at least one script, because GetUpdates either adds one or
          // throws.
          int pb = blockProgress / listUpdates.Count;
          foreach (ScriptUpdateDB upd in listUpdates)
          {
						UpdateReport(_curProgress, string.Format("Обновление базы данных до версии {0}", upd.ToVersion.ToString()));
            ExecSQLScript(conn, upd.NameScript);
            // Virtual hook that runs after each script on the same open connection, so a subclass
            // can add code-level changes for that version step.
            UpdateInternal(upd, conn);
            _curProgress += pb;
            pb++;
          }
          
          conn.Close();
        }
        catch (Exception ex)
        {
          throw new Exception("Ошибка при обновлении базы данных", ex);
        }
      }
      GC.Collect();
    }

    private void UpdateProcuctType(OleDbConnection conn)
    {
      string sql = string.Format("UPDATE SystemInfo SET LTYPE = '{0}'", Home.PROGRAM_TYPE);
      ExecSQLCommand(conn, sql);
    }
 
    private void ExecSQLScript(OleDbConnection conn, string nameScript)
    {
			_log.DebugFormat("Executing script {0}", nameScript);
      int numstr = 1;
      try
      {
        // Lines are trimmed and joined with CRLF until one ends in ";", and that statement is then
        // run with the semicolon included. Lines starting with "--" are dropped, and blank lines
        // are skipped only between statements. For example, "CREATE TABLE T (", "" and "A INT);"
        // run as one command with an empty middle line. Text left over without a final ";" is run
        // at the end.
        StreamReader sr = new StreamReader(GetResource(nameScript));
        bool start = false;
        string sql = "";
        while (!sr.EndOfStream)
        {
          string str = sr.ReadLine().Trim();
          if (start || str != "")
          {
            if (str.StartsWith("--")) //коментарий пропускаем
              continue;
            if (!start)
              start = true;
            if(sql.Length>0)
              sql+="\r\n";
            sql += str;
            if (str.EndsWith(";")) //выполняем запрос
            {
              ExecSQLCommand(conn, sql);
              sql = "";
              start = false;
            }
          }
          numstr++;
        }
        if (start)
          ExecSQLCommand(conn, sql);
      }
      catch (Exception ex)
      {
        throw new Exception(string.Format("Ошибка в обновлении {0} в строке {1}", nameScript, numstr), ex);
      }
    }

    private void ExecSQLCommand(OleDbConnection conn, string sql)
    {
			_log.DebugFormat("Executing: {0}", sql);
      using (OleDbCommand oc = new OleDbCommand(sql))
      {
        oc.Connection = conn;
        oc.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Picks the first manifest resource of home's assembly whose name ends with the given name, so
    /// script names only need to match the end of the full resource name.
    /// </summary>
    private Stream GetResource(string name)
    {
      string resource = null;
      string[] resources = _home.GetType().Assembly.GetManifestResourceNames();
      foreach (string res in resources)
      {
        if (res.EndsWith(name))
        {
          resource = res;
          break;
        }
      }
      Stream str = (resource == null) ? null : _home.GetType().Assembly.GetManifestResourceStream(resource);
      if (str == null)
        throw new Exception(string.Format("Ошибка в программе. Не найден скрипт обновления {0}, обратитесь к разработчикам.", name));
      return str;
    }


    /// <summary>
    /// Walks the chain of scripts: starting from fromVersion, it takes the script whose FromVersion
    /// matches and moves on to its ToVersion, until the version reached compares equal to toVersion
    /// with ==. For example, 1→2 followed by 2→3 reaches 3. If no script starts at a version that
    /// has been reached, it throws. The loop body runs at least once.
    /// </summary>
    private List<ScriptUpdateDB> GetUpdates(CSystemInfo fromVersion, CSystemInfo toVersion)
    {
      List<ScriptUpdateDB> ret = new List<ScriptUpdateDB>();
      CSystemInfo version = fromVersion;
      do
      {
        ScriptUpdateDB upd = GetNextUpdates(version);
        if (upd == null)
          throw new Exception(string.Format("Ошибка в программе. Не найден скрипт обновления с версии {0}, обратитесь к разработчикам.", version.ToString()));
        ret.Add(upd);
        version = upd.ToVersion;
      } while (!(version == toVersion));
      return ret;
    }

    /// <summary>
    /// Returns the first match in the order of _listUpdates, so if two scripts share a FromVersion,
    /// the later one is ignored.
    /// </summary>
    private ScriptUpdateDB GetNextUpdates(CSystemInfo fromVersion)
    {
      foreach (ScriptUpdateDB upd in _listUpdates)
        if (upd.FromVersion == fromVersion)
          return upd;
      return null;
    }
    #endregion
		#endregion
	}
}
