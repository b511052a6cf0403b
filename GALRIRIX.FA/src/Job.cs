using System;

namespace GALRIRIX.FA
{
    /// <summary>
    /// Base for work run by Scheduler; CompleteDate starts at DateTime.MinValue, which the
    /// scheduler reads as never run.
    /// </summary>
    public abstract class Job
    {
        private DateTime _CompleteDate = DateTime.MinValue;

        public DateTime CompleteDate
        {
            get { return this._CompleteDate; }
            set { this._CompleteDate = value; }
        }



        /// <summary>
        /// Seconds between runs; null means run once, after which the scheduler removes the job.
        /// </summary>
        public abstract int? Interval { get; }

        public abstract void Run();

        /// <summary>
        ///  Do before run a thread 
        /// </summary>
        public abstract void OnStart();

        /// <summary>
        /// Do after thread complete
        /// </summary>
        public abstract void OnComplete();
    }
}
