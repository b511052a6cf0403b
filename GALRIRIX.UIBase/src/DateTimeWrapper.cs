/*
 * Splits a nullable DateTime into separately bindable date, hour and minute parts and joins them
 * back. Every setter stores its part and then raises PropertyChanged for all four properties, so a
 * view bound to one part refreshes when another part changes. The constructor and the DateTime
 * setter drop seconds and anything smaller.
 */
using System;
using System.ComponentModel;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Класс-помощник для работы с DateTime
    /// </summary>
    public class DateTimeWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the year, month and day of this field are used when the parts are joined back
        /// together.
        /// </summary>
        private DateTime? _date;
        private int? _hour;
        private int? _minute;

        /// <summary>
        /// Дата
        /// </summary>
        public DateTime? Date
        {
            get
            {
                return _date;
            }
            set
            {
                _date = value;
                Update();
            }
        }

        /// <summary>
        /// Час
        /// </summary>
        public int? Hour
        {
            get
            {
                return _hour;
            }
            set
            {
                _hour = value;
                Update();
            }
        }

        /// <summary>
        /// Минута
        /// </summary>
        public int? Minute
        {
            get
            {
                return _minute;
            }
            set
            {
                _minute = value;
                Update();
            }
        }

        /// <summary>
        /// Дата и время
        /// </summary>
        public DateTime? DateTime
        {
            get
            {
                return GetDateTime();
            }
            set
            {
                // Clearing or setting the whole value goes through the three part setters, so
                // twelve change notifications are raised in total.
                if (value == null)
                {
                    Date = null;
                    Hour = null;
                    Minute = null;
                }
                else
                {
                    Date = value.Value.Date;
                    Hour = value.Value.Hour;
                    Minute = value.Value.Minute;
                }
            }
        }

        public DateTimeWrapper(DateTime? date)
        {
            if (date != null)
            {
                Date = date.Value.Date;
                Hour = date.Value.Hour;
                Minute = date.Value.Minute;
            }
            else
            {
                Date = null;
                Hour = null;
                Minute = null;
            }
        }

        /// <summary>
        /// Returns null whenever Date is null, even if an hour or minute is set. A missing hour or
        /// minute counts as 0, and seconds are always 0; for example, Hour 14 with no minute gives
        /// 14:00:00 on Date's day. An hour outside 0–23 makes the DateTime constructor throw.
        /// </summary>
        public DateTime? GetDateTime()
        {
            if (Date != null)
                return new DateTime(Date.Value.Year, Date.Value.Month,
                    Date.Value.Day, Hour ?? 0, Minute ?? 0, 0);
            return null;
        }

        private void Update()
        {
            OnPropertyChanged("Date");
            OnPropertyChanged("Hour");
            OnPropertyChanged("Minute");
            OnPropertyChanged("DateTime");
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local before the null check, so a handler removed between
            // the check and the call does not cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
