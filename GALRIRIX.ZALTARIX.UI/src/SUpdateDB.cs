/*
 * Holds the background worker that performs the database update and serves as the state behind the
 * update dialogs. Worker stays null until InitWorker asks Home.Instance to create it, so callers
 * must call InitWorker before using Worker.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Состояние необходимости выполнения обновлений базы данных.
    /// </summary>
    public class SUpdateDB : ISActionUpdateDB
    {

        protected BackgroundWorker _worker;
        public BackgroundWorker Worker { get { return _worker; } }

        public SUpdateDB() : base() { }

        public void InitWorker()
        {
            _worker = Home.Instance.CreateUpdateDBWorker();
        }
    }
}
