/*
 * Edits the time of day of a recorded timed event and works out which calendar day that time
 * belongs to relative to now. SetFrom loads the event's UTC time as a local time of day and keeps
 * it as OriginalTimeOfDay. TimeOfDay compares values at whole-minute precision, so a value that
 * differs from the original only in seconds is neither stored nor returned. SelectedDateTimeLocal
 * places the time in the next two hours or on the past side of now. The day label flags and a
 * validation rule are derived from it.
 */
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Models;
using System;

namespace SelveVia.ViewModels
{
    public class RecordedTimeEditViewModel : ViewModel
    {
        TimeSpan OriginalTimeOfDay;

        public TimeSpan TimeOfDay
        {
            get
            {
                var timeOfDay = Get<TimeSpan>(nameof(TimeOfDay));
                // For example, an original of 08:15:42 read back against a stored 08:15:00 returns
                // 08:15:42, so the seconds survive an unchanged edit.
                if ((int)timeOfDay.TotalMinutes == (int)OriginalTimeOfDay.TotalMinutes)
                {
                    return OriginalTimeOfDay;
                }
                return timeOfDay;
            }
            set
            {
                // A value in the same whole minute as the current one is dropped, so no change is
                // raised.
                var currentTimeOfDay = Get<TimeSpan>(nameof(TimeOfDay));
                if ((int)currentTimeOfDay.TotalMinutes != (int)value.TotalMinutes)
                {
                    Set(value, nameof(TimeOfDay));
                }
            }
        }

        public TimedEventType Event
        {
            get { return Get<TimedEventType>(nameof(Event)); }
            set { Set(value, nameof(Event)); }
        }

        [DependsOn(nameof(Event))]
        public string TimedEventString => SelveVia.Managers.Strings.Format(Strings.KEYS.T_EventPrefix_TimedEvent, Event.ToFriendlyName());

        bool IsInFuture
        {
            get
            {
                var inOneHour = SelectedTimeToNow.TotalHours;
                // Example: with now at 10:00, a selection of 11:30 gives 1.5 hours and counts as
                // future. A selection of 13:00 gives 3 hours and does not.
                if (inOneHour > 0 && inOneHour < 2 || inOneHour < -22) // without less than -22 it's -24h and can't differentiate actual yesterday vs. 1 tomorrow from midnight
                {
                    return true;
                }
                return false;
            }
        }

        [DependsOn(nameof(IsYesterday))]
        [DependsOn(nameof(IsTomorrow))]
        public string DayLabelText
        {
            get
            {
                if (IsYesterday)
                {
                    return Strings.Get(Strings.KEYS.T_Yesterday_TimedEvent);
                }
                if (IsTomorrow)
                {
                    return Strings.Get(Strings.KEYS.T_Tomorrow_TimedEvent);
                }
                return null;
            }
        }

        [DependsOn(nameof(IsYesterday))]
        [DependsOn(nameof(IsTomorrow))]
        public bool IsDayLabelVisible => IsYesterday || IsTomorrow;

        public DateTime SelectedDateTimeLocal
        {
            get
            {
                var hoursOff = System.Math.Abs(SelectedTimeToNow.TotalHours);
                if (IsInFuture)
                {
                    // For a positive offset this is simply today's time. For example, 1.5 hours
                    // past 10:00 gives 11:30.
                    return DateTime.Now.AddHours(hoursOff);
                }
                var selectedDateTimeLocal = DateTime.Now.Date + TimeOfDay;
                var today = DateTime.Now;
                // A time still ahead today but not treated as future is moved to yesterday. For
                // example, at 10:00 a selection of 13:00 becomes yesterday 13:00.
                if (selectedDateTimeLocal > today)
                {
                    return DateTime.Now.Date - TimeSpan.FromDays(1) + TimeOfDay;
                }
                return selectedDateTimeLocal;
            }
        }

        [DependsOn(nameof(TimeOfDay))]
        public bool IsYesterday
        {
            get
            {
                var now = DateTime.Now;
                var selectedTimeAsDateTime = SelectedDateTimeLocal;
                var todayDayValue = DateTime.Now.Date.Day;
                var selectedTimeDayValue = SelectedDateTimeLocal.Date.Day;
                // Only the day-of-month numbers are compared, together with whether the result
                // lies before now.
                return todayDayValue != selectedTimeDayValue && selectedTimeAsDateTime < now;
            }
        }

        [DependsOn(nameof(TimeOfDay))]
        public bool IsTomorrow
        {
            get
            {
                var now = DateTime.Now;
                var selectedTimeAsDateTime = SelectedDateTimeLocal;
                var todayDayValue = DateTime.Now.Date.Day;
                var selectedTimeDayValue = SelectedDateTimeLocal.Date.Day;
                // This is the mirror of IsYesterday: a different day-of-month that lies after now.
                return todayDayValue != selectedTimeDayValue && selectedTimeAsDateTime > now;
            }
        }

        TimeSpan SelectedTimeToNow
        {
            get
            {
                var now = DateTime.Now;
                return DateTime.Now.Date + TimeOfDay - now;
            }
        }

        public RecordedTimeEditViewModel()
        {
            AddValidationRules();
        }

        bool GetIfIsRestrictedTime()
        {
            // Only times more than one and less than two hours ahead are rejected. For example,
            // 11:30 at 10:00 gives 1.5 and fails, while 10:45 passes.
            var timeDiff = (SelectedDateTimeLocal - DateTime.Now).TotalHours;
            return timeDiff > 1 && timeDiff < 2;
        }

        internal void SetFrom(RecordedTimedEvent recordedTime, TimerViewModel timerViewModel)
        {
            // Setting OriginalTimeOfDay first makes the TimeOfDay setter compare against the
            // loaded value's minute.
            OriginalTimeOfDay = recordedTime.EventTimeUtc.ToLocalTime().TimeOfDay;
            TimeOfDay = OriginalTimeOfDay;
            Event = recordedTime.EventType;
        }

        protected override void AddValidationRules()
        {
            AddRule(nameof(TimeOfDay), () =>
            {
                if (GetIfIsRestrictedTime())
                {
                    return Strings.Get(Strings.KEYS.T_TimeNoMoreThan1Hour_TimedEvent);
                }
                return null;
            });
        }
    }
}
