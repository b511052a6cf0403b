/*
 * A scheduled job that opens the trial reminder each time it runs. The interval is 900 (15 * 60),
 * in whatever unit the Job base class uses.
 */
using log4net;
using GALRIRIX.FA;

namespace GALRIRIX.ZALTARIX.UI.Dialog
{
    public class TrialReminderJob : Job
    {
        public override int? Interval
        {
            get { return 15 * 60; }
        }

        public sealed override void Run()
        {
            InitScheduler();
        }

        public override void OnStart()
        {
        }

        public override void OnComplete()
        {
        }

        #region Fields
        public ILog _log = LogManager.GetLogger(typeof(TrialReminderJob));
        #endregion

        #region Methods
        private void InitScheduler()
        {
            var dialog = new TrialReminder();
            // ShowDialog blocks Run until the user closes the reminder.
            dialog.ShowDialog();
        }
        #endregion
    }
}
