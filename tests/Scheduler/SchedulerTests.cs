/*
 * Drives the static GALRIRIX.FA.Scheduler with jobs that record the time and apartment of each
 * run. Because the scheduler runs jobs on its own thread, the tests then poll for the outcome.
 * Jobs with an interval stay scheduled, so they are removed in finally and none carries into the
 * next test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GALRIRIX.FA;
using Xunit;

namespace GALRIRIX.Tests.Scheduler
{
    // The scheduler is static with one 2 s timer, so its tests share one class and run one at a time.
    public class SchedulerTests
    {
        /// <summary>
        /// A null Interval makes a run-once job. ToString can report any name, which is how a test
        /// gives a job the trial reminder job's full name.
        /// </summary>
        class RecordingJob : Job
        {
            private readonly int? _interval;
            private readonly string _name;
            public readonly List<DateTime> Runs = new List<DateTime>();
            public ApartmentState Apartment = ApartmentState.Unknown;

            public RecordingJob(int? interval, string name = null) { _interval = interval; _name = name; }
            public override int? Interval => _interval;
            public override void Run()
            {
                Apartment = Thread.CurrentThread.GetApartmentState();
                // Run executes on the scheduler's thread while the test thread reads the list.
                lock (Runs) Runs.Add(DateTime.Now);
            }
            public override void OnStart() { }
            public override void OnComplete() { }
            public override string ToString() => _name ?? base.ToString();
        }

        class FailingJob : RecordingJob
        {
            public FailingJob() : base(null) { }
            public override void Run() { throw new InvalidOperationException("job failed"); }
        }

        /// <summary>
        /// Polls every 100 ms until the condition holds or the time is up; it never fails by
        /// itself, the asserts after it do.
        /// </summary>
        static void WaitFor(Func<bool> condition, int seconds)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < until) Thread.Sleep(100);
        }

        [Fact]
        public void RunOnceJobRunsAndIsRemoved()
        {
            // A job that throws is logged and kept, and the jobs after it still run.
            var failing = new FailingJob();
            GALRIRIX.FA.Scheduler.AddJob(failing);
            var job = new RecordingJob(null);
            GALRIRIX.FA.Scheduler.AddJob(job);
            // The failing job has no interval yet is kept after throwing, so it is removed by
            // hand. The recording job is removed by the scheduler once it completes.
            WaitFor(() => !GALRIRIX.FA.Scheduler.ExistJob(job), 10);
            GALRIRIX.FA.Scheduler.RemoveJob(failing);

            Assert.Single(job.Runs);
            Assert.False(GALRIRIX.FA.Scheduler.ExistJob(job));
            Assert.NotEqual(DateTime.MinValue, job.CompleteDate);
            // CompleteDate is set only by a run that returns; the throwing job's stays at
            // MinValue.
            Assert.Equal(DateTime.MinValue, failing.CompleteDate);
        }

        [Fact]
        public void IntervalJobRunsAgainOnlyAfterItsIntervalSinceCompletion()
        {
            // The interval is in seconds: 5 here, against the 3 s pause and the 5 s check below.
            var job = new RecordingJob(5);
            GALRIRIX.FA.Scheduler.AddJob(job);
            try
            {
                WaitFor(() => job.Runs.Count >= 1, 10);
                var firstCompleted = job.CompleteDate;
                Thread.Sleep(3000);
                Assert.Single(job.Runs);           // 3 s after completion: not due yet
                WaitFor(() => job.Runs.Count >= 2, 10);
                Assert.Equal(2, job.Runs.Count);
                // Measured from the first run's CompleteDate, not its start, because the interval
                // counts from completion.
                Assert.True((job.Runs[1] - firstCompleted).TotalSeconds >= 5);
                Assert.True(GALRIRIX.FA.Scheduler.ExistJob(job));
            }
            finally
            {
                GALRIRIX.FA.Scheduler.RemoveJob(job);
            }
        }

        [Fact]
        public void OnlyTheTrialReminderJobGetsASingleThreadedApartment()
        {
            var reminder = new RecordingJob(null, typeof(GALRIRIX.ZALTARIX.UI.Dialog.TrialReminderJob).FullName);   // the job App.RunMain adds
            var other = new RecordingJob(null);
            GALRIRIX.FA.Scheduler.AddJob(reminder);
            GALRIRIX.FA.Scheduler.AddJob(other);
            WaitFor(() => reminder.Runs.Count > 0 && other.Runs.Count > 0, 10);

            // Only the job whose ToString gives TrialReminderJob's full name runs on an STA
            // thread; the other runs on MTA.
            Assert.Equal(ApartmentState.STA, reminder.Apartment);
            Assert.Equal(ApartmentState.MTA, other.Apartment);
        }
    }
}
