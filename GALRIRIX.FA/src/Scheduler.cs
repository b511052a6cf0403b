/*
 * Runs registered jobs on a fixed 2-second timer that the static constructor starts on first use
 * of the class. Each tick takes a locked snapshot of the job list and runs every job that is due,
 * one at a time, each on its own thread that the tick waits on. Jobs with no interval run once and
 * are then removed. The shared BackgroundWorker is used only for its cancellation flag, which
 * stops a tick's pass early, and for the IsBusy report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using log4net;
using System.Timers;
using GALRIRIX.FA;

namespace GALRIRIX.FA
{
    public static class Scheduler
    {
        #region Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(Scheduler));
        private const string TRIAL_REMINDER_JOB_NAME = "GALRIRIX.ZALTARIX.UI.Dialog.TrialReminderJob";
        private static List<Job> _jobs = new List<Job>();
        private static object _listJobLocker = new object();
        private static BackgroundWorker _BackgroundWorker = new BackgroundWorker
        {
            WorkerReportsProgress = true,
            WorkerSupportsCancellation = true,
        };

        /// <summary>
        /// Set while a tick is processing jobs, so a tick that fires during a long run returns at
        /// once instead of running the same jobs again.
        /// </summary>
        private static bool _isBusy = false;
        private static System.Timers.Timer _jobTimer;
        #endregion

        #region Constructor
        static Scheduler()
        {
            RunTaskTimer();
        }

        #endregion

        #region RunTaskTimer

        private static void RunTaskTimer()
        {
            _jobTimer = new System.Timers.Timer(2000);
            _jobTimer.Elapsed += new ElapsedEventHandler(_jobTimer_Elapsed); ;
            _jobTimer.Start();
        }

        private static void _jobTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_isBusy)
            {
                return;
            }
            _isBusy = true;
            // Iterates a copy, so Add/Remove calls made by jobs or other threads during the pass
            // do not disturb enumeration; a pending CancelAsync ends the pass before the next job.
            foreach (var job in GetJobs().TakeWhile(o => !_BackgroundWorker.CancellationPending))
            {
                try
                {
                    // Due when there is no interval, when the job has never completed, or when
                    // enough seconds have passed, e.g. Interval 60 with the last completion 59.9 s
                    // ago is skipped and runs on a later tick.
                    if (job.Interval == null || (DateTime.Now - job.CompleteDate).TotalSeconds >= (double?)job.Interval
                        || job.CompleteDate == DateTime.MinValue)
                    {
                        job.OnStart();
                        Exception runError = null;
                        Thread thread = new Thread(() =>
                        {
                            try
                            {
                                job.Run();
                            }
                            catch (Exception runEx)
                            {
                                runError = runEx;
                            }
                        }) { IsBackground = true };
                        // ToString's default is the full type name, so this job gets a
                        // single-threaded apartment thread.
                        if (job.ToString() == TRIAL_REMINDER_JOB_NAME)
                        {
                            thread.SetApartmentState(ApartmentState.STA);
                        }
                        thread.Start();
                        // Waiting here keeps jobs strictly sequential within a tick.
                        thread.Join();
                        if (runError != null)
                        {
                            // On failure CompleteDate is left unchanged and OnComplete is skipped,
                            // so the job is retried on the next tick and a one-shot job stays
                            // registered.
                            throw new Exception(runError.Message, runError);
                        }

                        job.CompleteDate = DateTime.Now;
                        job.OnComplete();

                        if (job.Interval == null)
                        {
                            Scheduler.RemoveJob(job);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.InfoFormat("Job`s thread error :{0}", ex.Message);
                    _log.Error(ex);
                }
            }
            _isBusy = false;
        }

        #endregion

        #region Add Job
        public static void AddJob(Job job)
        {

            lock (_listJobLocker)
            {
                _jobs.Add(job);
            }
        }

        #endregion

        #region Remove Job
        public static bool RemoveJob(Job job)
        {
            lock (_listJobLocker)
            {
                return _jobs.Remove(job);
            }
        }
        public static void RemoveJobs(IEnumerable<Job> jobs)
        {
            lock (_listJobLocker)
            {
                foreach (var job in jobs)
                {
                    _jobs.Remove(job);
                }
            }
        }
        #endregion

        #region Exist Job
        public static bool ExistJob(Job job)
        {
            lock (_listJobLocker)
            {
                // Matches any registered job whose hash code equals the given job's.
                return _jobs.Exists(j => j.GetHashCode() == job.GetHashCode());
            }
        }
        #endregion

        #region IsBusy
        public static bool IsBusy
        {
            // Reports the worker's state, not whether a timer tick is currently running jobs.
            get { return Scheduler._BackgroundWorker.IsBusy; }
        }
        #endregion
        #region Run

        public static void Run()
        {
            // Starting the worker clears any pending cancellation, so later ticks process jobs
            // again.
            Scheduler._BackgroundWorker.RunWorkerAsync();
        }


        #endregion

        #region GetJobs
        public static Queue<Job> GetJobs()
        {
            lock (_listJobLocker)
            {
                var queue = new Queue<Job>();
                foreach (var job in _jobs)
                {
                    queue.Enqueue(job);
                }
                return queue;
            }
        }


        #endregion

        #region CancelNow
        public static void CancelAsync()
        {
            Scheduler._BackgroundWorker.CancelAsync();
        }

        #endregion

    }
}
