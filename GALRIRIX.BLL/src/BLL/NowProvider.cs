/*
 * Supplies the current time through one shared instance, either from the system clock or from a
 * test clock that moves forward by a set step on every read; the week properties read the same
 * source.
 */
using System;

namespace GALRIRIX.BLL
{
    public class NowProvider
    {
        private bool _testMode = false;
        private DateTime _testNow = DateTime.MinValue;
        private TimeSpan _step = TimeSpan.MinValue;

        private static NowProvider _instance;

        public static NowProvider Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new NowProvider();
                return _instance;
            }
        }

        public DateTime Now
        {
            get
            {
                if (_testMode)
                {
                    // The clock advances before it returns, so after InitTest(start) with the
                    // default step the first read gives start plus one day and the second gives
                    // start plus two days.
                    _testNow = _testNow.Add(_step);
                    return _testNow;
                }
                return DateTime.Now;
            }
        }

        public DateTime CurrentWeekStart
        {
            get
            {
                DateTime d = Now;
                // Converts .NET's Sunday-based numbering into days since Monday: Sunday (0) gives
                // 6, Monday (1) gives 0 and Saturday (6) gives 5.
                int daysFromMonday = ((int)d.DayOfWeek + 6) % 7;
                return d.Date.AddDays(-daysFromMonday);
            }
        }
        public DateTime CurrentWeekEnd
        {
            get
            {
                // Reads Now again through CurrentWeekStart, so in test mode this also moves the
                // test clock.
                return CurrentWeekStart.AddDays(6);
            }
        }

        public void InitTest(DateTime dateTime)
        {
            InitTest(dateTime, new TimeSpan(24, 0, 0));
        }

        public void InitTest(DateTime dateTime, TimeSpan step)
        {
            _testMode = true;
            _testNow = dateTime;
            _step = step;
        }

        public void Reset()
        {
            // Only switches test mode off; the stored time and step stay until the next InitTest
            // overwrites them.
            _testMode = false;
        }
    }
}
