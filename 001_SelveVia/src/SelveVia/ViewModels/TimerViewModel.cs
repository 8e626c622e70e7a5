/*
 * Tracks the time elapsed since a given start and a set of timed events, with at most one entry
 * per event type, for a live timer screen. A System.Timers.Timer ticks every 480 ms, and each tick
 * hops to the UI thread to refresh the elapsed-time label and to drop entries from the
 * recent-updates list once they are more than five seconds old. AddOrUpdate stamps an event with
 * now or with a caller-given time and puts it on that list, and RecentlyUpdatedDisplay turns the
 * list into one localized line per event. Both collections are guarded by locks on the collection
 * objects themselves, and turning CanEditTimes off freezes the label at the elapsed time of that
 * moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using SelveVia.Managers;
using SelveVia.Models;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace SelveVia.ViewModels
{
    public class TimerViewModel : ViewModel
    {
        Stopwatch stopWatch;
        Timer timer;
        /// <summary>
        /// Pruning removes an entry only when now minus its WhenRecordedUtc is strictly greater
        /// than this, so an entry 5.0 s old is still shown and one 5.3 s old goes on the next tick.
        /// </summary>
        const int NumberOfSecondsToShowUpdates = 5;
        /// <summary>
        /// Captured when CanEditTimes turns false; TimeLabelText shows this instead of the live
        /// value while editing is off.
        /// </summary>
        TimeSpan timeSpanAtStoppedEditing;

        public DateTime StartTimeUtc { get; private set; }

        public ObservableCollection<RecordedTimedEvent> RecordedTimes
        {
            get
            {
                return Get<ObservableCollection<RecordedTimedEvent>>();
            }

            private set
            {
                Set(value);
            }
        }

        /// <summary>
        /// Events changed in the last few seconds, in the order they were first added; AddOrUpdate
        /// and RefreshEverything add to it and HandleTimer prunes it, each while holding a lock on
        /// this list.
        /// </summary>
        List<RecordedTimedEvent> RecentlyUpdatedTimes = new List<RecordedTimedEvent>();

        public string RecentlyUpdatedDisplay
        {
            get
            {
                lock (RecentlyUpdatedTimes)
                {
                    if (RecentlyUpdatedTimes.Count == 0)
                    {
                        return null;
                    }

                    string display = null;

                    // Each entry becomes one line, and lines are joined by newlines; an Automatic
                    // event uses the added-event text and any other mode uses the updated-event
                    // text, both filled with the event's friendly name and its time from
                    // GetTimeInfoString.
                    foreach (var item in RecentlyUpdatedTimes)
                    {
                        if (!display.IsNullOrEmpty())
                        {
                            display += "\n";
                        }

                        string timeText = GetTimeInfoString(item);

                        if (item.RecordMode == RecordMode.Automatic)
                        {
                            display += Strings.Format("T_AddedEvent_TimedEvent", item.EventType.ToFriendlyName(), timeText);
                        }
                        else
                        {
                            display += Strings.Format("T_UpdatedEvent_TimedEvent", item.EventType.ToFriendlyName(), timeText);
                        }
                    }

                    return display;
                }
            }
        }

        public string TimeLabelText
        {
            get
            {
                TimeSpan span;

                // While editing, the label runs live from StartTimeUtc; e.g. a start 75 seconds
                // ago gives a span of 0:01:15, shown as "1:15".
                if (CanEditTimes)
                {
                    span = DateTime.UtcNow - StartTimeUtc;
                }
                else
                {
                    span = timeSpanAtStoppedEditing;
                }

                return FormatTimeSpan(span);
            }
        }

        public bool CanEditTimes
        {
            get
            {
                return Get<bool>();
            }

            set
            {
                // The frozen span is taken only when Set returns true, so a repeated false that
                // Set rejects keeps the first captured value.
                if (Set(value))
                {
                    if (!value)
                    {
                        // When stopping editing, record the last time of the timer.
                        timeSpanAtStoppedEditing = DateTime.UtcNow - StartTimeUtc;
                    }
                }
            }
        }

        public TimerViewModel(DateTime startTimeUtc)
        {
            // Turning editing on does not read StartTimeUtc, so setting it before StartTimeUtc is
            // assigned has no effect on the label.
            CanEditTimes = true;
            RecordedTimes = new ObservableCollection<RecordedTimedEvent>();
            StartTimeUtc = startTimeUtc;

            timer = new Timer();
            // At 480 ms the seconds label changes at least once per second, and an expired update
            // is pruned at most 480 ms after its five seconds run out.
            timer.Interval = 480;
            // The timer holds only a weak reference to this view model, so a screen that is left
            // behind can be collected; the timer then disposes itself on its next tick.
            var weakSelf = new WeakReference<TimerViewModel>(this);
            // Copied to a local so the handler can reach the timer without capturing this view
            // model through the field.
            var ownTimer = timer;
            timer.Elapsed += (sender, e) =>
            {
                TimerViewModel self;
                if (weakSelf.TryGetTarget(out self))
                {
                    self.HandleTimer(sender, e);
                }
                else
                {
                    ownTimer.Dispose();
                }
            };
            timer.Start();

            AddValidationRules();
        }

        void HandleTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed fires on a worker thread; the notifications and the list pruning are posted
            // to the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                NotifyPropertyChanged(nameof(TimeLabelText));

                bool shouldRefreshStatusCollection = false;

                lock (RecentlyUpdatedTimes)
                {
                    // Walks backwards so RemoveAt does not shift entries that have not been
                    // checked yet.
                    for (int index = RecentlyUpdatedTimes.Count - 1; index >= 0; index--)
                    {
                        var item = RecentlyUpdatedTimes[index];
                        var durationFromNowInSeconds = (DateTime.UtcNow - item.WhenRecordedUtc).TotalSeconds;

                        if (durationFromNowInSeconds > NumberOfSecondsToShowUpdates)
                        {
                            RecentlyUpdatedTimes.RemoveAt(index);
                            shouldRefreshStatusCollection = true;
                        }
                    }
                }

                // The display is re-announced only when an entry was dropped, so idle ticks
                // refresh only the time label.
                if (shouldRefreshStatusCollection)
                {
                    NotifyPropertyChanged(nameof(RecentlyUpdatedDisplay));
                }
            });
        }

        /// <summary>
        /// Records an event type at manualUtcTime, or at now if none is given, creating its entry
        /// the first time and updating it afterwards. The mode is Automatic when forceAutomatic is
        /// true or no manual time is given, and AutomaticModifiedManually otherwise; a null
        /// forceAutomatic counts as not forced. Example: AddOrUpdate(t, someTime, true) stores
        /// someTime but keeps the mode Automatic.
        /// </summary>
        public void AddOrUpdate(TimedEventType timedEvent, DateTime? manualUtcTime = null, bool? forceAutomatic = false)
        {
            // Takes the RecordedTimes lock and then, inside it, the RecentlyUpdatedTimes lock;
            // this is the only place in the class where the two locks are nested.
            lock (RecordedTimes)
            {
                RecordMode mode;

                if (forceAutomatic == true)
                {
                    mode = RecordMode.Automatic;
                }
                else
                {
                    mode = (manualUtcTime == null ? RecordMode.Automatic : RecordMode.AutomaticModifiedManually);
                }

                // SingleOrDefault throws if two entries share an event type; this method adds an
                // entry only when none exists for the type, which keeps one entry per type.
                var existingOrNewTime = RecordedTimes.SingleOrDefault(item => item.EventType == timedEvent);

                if (existingOrNewTime == null)
                {
                    existingOrNewTime = new RecordedTimedEvent();
                    existingOrNewTime.EventType = timedEvent;
                    existingOrNewTime.RecordMode = mode;

                    RecordedTimes.Add(existingOrNewTime);
                }

                // Here the mode only moves from Automatic to manually modified, so a later
                // automatic stamp on an edited event keeps showing it as updated.
                if (existingOrNewTime.RecordMode == RecordMode.Automatic && mode == RecordMode.AutomaticModifiedManually)
                {
                    existingOrNewTime.RecordMode = RecordMode.AutomaticModifiedManually;
                }

                var utcTime = (manualUtcTime != null ? manualUtcTime.Value : DateTime.UtcNow);

                // WhenRecordedUtc is restamped only when the time actually changes; repeating the
                // same time keeps the old stamp, so the entry re-added below may be pruned on the
                // very next tick.
                if (existingOrNewTime.EventTimeUtc != utcTime)
                {
                    existingOrNewTime.EventTimeUtc = utcTime;
                    existingOrNewTime.WhenRecordedUtc = DateTime.UtcNow;
                }

                lock (RecentlyUpdatedTimes)
                {
                    if (!RecentlyUpdatedTimes.Contains(existingOrNewTime))
                    {
                        RecentlyUpdatedTimes.Add(existingOrNewTime);
                    }
                }

                // Raised while the RecordedTimes lock is still held, so property-changed handlers
                // run inside it.
                NotifyPropertyChanged(nameof(RecordedTimes));
                NotifyPropertyChanged(nameof(RecentlyUpdatedDisplay));
            }
        }

        /// <summary>
        /// Adds back to the recent-updates list each recorded event stamped less than five seconds
        /// ago that is not in it yet. It reads RecordedTimes under the RecentlyUpdatedTimes lock
        /// only, and it always re-announces RecordedTimes.
        /// </summary>
        public void RefreshEverything()
        {
            bool shouldRefreshStatusCollection = false;

            lock (RecentlyUpdatedTimes)
            {
                foreach (var item in RecordedTimes)
                {
                    var durationFromNowInSeconds = (DateTime.UtcNow - item.WhenRecordedUtc).TotalSeconds;

                    // Strict less-than here and strict greater-than in pruning mean an entry aged
                    // exactly five seconds is neither added nor removed.
                    if (durationFromNowInSeconds < NumberOfSecondsToShowUpdates && !RecentlyUpdatedTimes.Contains(item))
                    {
                        RecentlyUpdatedTimes.Add(item);
                        shouldRefreshStatusCollection = true;
                    }
                }
            }

            if (shouldRefreshStatusCollection)
            {
                NotifyPropertyChanged(nameof(RecentlyUpdatedDisplay));
            }

            NotifyPropertyChanged(nameof(RecordedTimes));
        }

        protected override void AddValidationRules()
        {
        }

        /// <summary>
        /// Uses local time with the current culture's short time pattern, tagging any later local
        /// date as tomorrow and any earlier one as yesterday, however many days away; e.g. an event
        /// two days back still gets the yesterday tag.
        /// </summary>
        public string GetTimeInfoString(RecordedTimedEvent item)
        {
            var localTime = item.EventTimeUtc.ToLocalTime();
            var todayDate = DateTime.Now.Date;
            var isTomorrow = (localTime.Date > todayDate);
            var isYesterday = (localTime.Date < todayDate);

            string dayText = "";

            if (isTomorrow)
            {
                dayText = " " + Strings.Get("T_Tomorrow_TimedEvent");
            }
            else if (isYesterday)
            {
                dayText = " " + Strings.Get("T_Yesterday_TimedEvent");
            }

            return localTime.ToShortTimeString() + dayText;
        }

        string FormatTimeSpan(TimeSpan timeSpan)
        {
            string format = "";

            // E.g. 75 seconds gives "1:15" and 3725 seconds gives "1:02:05"; the hour has no
            // leading zero.
            if (timeSpan.TotalHours < 1)
            {
                // Format mm:ss if less than an hour
                format = @"m\:ss";
            }
            else
            {
                // Format hh:mm:ss if over an hour
                format = @"h\:mm\:ss";
            }

            return timeSpan.ToString(format);
        }

        /// <summary>
        /// Removes every entry of the given type, walking backwards so indexes stay valid. The
        /// recent-updates list is not pruned here, so a removed event can still appear in the
        /// display until the timer drops it.
        /// </summary>
        public void Remove(TimedEventType eventType)
        {
            bool reload = false;

            for (int index = RecordedTimes.Count - 1; index >= 0; index--)
            {
                if (RecordedTimes[index].EventType == eventType)
                {
                    RecordedTimes.RemoveAt(index);
                    reload = true;
                }
            }

            if (reload)
            {
                RefreshEverything();
            }
        }
    }
}
