/*
 * A background worker whose only work step initializes the database home held by the settings
 * singleton, off the UI thread.
 */
using System;
using System.ComponentModel;
using log4net;

namespace GALRIRIX.UIKernel
{
    public class ConnectionWorker: BackgroundWorker
    {
        private static ILog _log = LogManager.GetLogger(typeof (ConnectionWorker));                 
        
        public ConnectionWorker()
        {
            DoWork += ConnectionWorker_DoWork;
        }
        
        void ConnectionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Failures are logged and swallowed, so the worker completes without an error result.
            try
            {
                Settings.Instance.Home.Init();
            }
            catch (Exception exc)
            {
                _log.Error(@"Ошибка при инициализации базы данных", exc);
            }
            
        }
    }
}
