/*
 * Sends app metrics to App Center. Exceptions go to Crashes.TrackError with a string property
 * dictionary, and events and timings go to Analytics.TrackEvent. Subclasses supply the app id key
 * and the App Center start-up, which Initialize runs through InitializeAppCenter. Timing hands
 * back a TimeTracker as an IDisposable; disposing it adds the elapsed-time entries and tracks the
 * event. DisposableActionCaller runs whatever action is set on it when it is disposed.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SelveVia.Interfaces;
using SelveVia.Managers;

namespace SelveVia.MetricReporting
{
    public class DisposableActionCaller : IDisposable
    {
        public Action ActionToCall { get; set; }

        public void Dispose()
        {
            ActionToCall?.Invoke();
        }
    }

    public abstract class BaseAppCenterMetricReporting : IMetricReporting
    {
        public abstract string APP_ID_KEY { get; }

        protected abstract void InitializeAppCenter();

        /// <summary>
        /// The uid argument is not sent; only userData is tracked, as an event named "Identify".
        /// </summary>
        public void Identify(string uid, Dictionary<string, string> userData)
        {
            Track("Identify", userData);
        }

        public void Initialize()
        {
            InitializeAppCenter();
        }

        public void Report(Exception e, SelveViaSeverity severity = SelveViaSeverity.Warning)
        {
            Report(e, null, severity);
        }

        public void Report(Exception e, Dictionary<string, string> extraData, SelveViaSeverity severity = SelveViaSeverity.Warning)
        {
            // A null exception is replaced with an empty Exception so that the report is still
            // sent.
            if (e == null)
                e = new Exception();

            if (extraData == null)
                extraData = new Dictionary<string, string>();

            // A "Severity" entry the caller already supplied wins over the severity argument. A
            // non-null caller dictionary is changed in place, so the caller sees the added entry
            // afterwards.
            if (extraData.ContainsKey("Severity") == false)
            {
                extraData.Add("Severity", severity.ToString());
            }

            Crashes.TrackError(e, extraData);
        }

        public void Report(Exception e, string key, string value, SelveViaSeverity severity = SelveViaSeverity.Warning)
        {
            if (e == null)
                e = new Exception();

            // If key is "Severity", the collection initializer adds a duplicate key and throws
            // ArgumentException. A null key also throws.
            var details = new Dictionary<string, string>
            {
                {"Severity", severity.ToString()},
                {key, value}
            };
            Crashes.TrackError(e, details);
        }

        public void Track(string eventName)
        {
            Analytics.TrackEvent(eventName);
        }

        public void Track(string eventName, Dictionary<string, string> properties)
        {
            Analytics.TrackEvent(eventName, properties);
        }

        public void Track(string eventName, string key, string value)
        {
            var dictionary = new Dictionary<string, string>();
            // Add throws on a null key, so a null key fails before any event is sent.
            dictionary.Add(key, value);
            Analytics.TrackEvent(eventName, dictionary);
        }

        /// <summary>
        /// Nothing is tracked until the returned object is disposed. The elapsed entries are added
        /// to the caller's own dictionary when one is given. If that dictionary already holds
        /// either timing key, or the tracker is disposed twice, the second Add throws.
        /// </summary>
        public IDisposable TrackTime(string eventName, Dictionary<string, string> extraData = null)
        {
            var timeTracker = new TimeTracker();

            timeTracker.OnDispose = () =>
            {
                if (extraData == null)
                    extraData = new Dictionary<string, string>();

                // The long casts truncate. For example, 1,999.7 ms elapsed is recorded as "1999"
                // milliseconds and "1" second.
                extraData.Add("ElapsedTimeInMilliseconds", ((long)timeTracker.ElapsedTime.TotalMilliseconds).ToString());
                extraData.Add("ElapsedTimeInSeconds", ((long)timeTracker.ElapsedTime.TotalSeconds).ToString());

                Track(eventName, extraData);
            };

            return timeTracker;
        }

        public IDisposable TrackTime(string eventName, string key, string value)
        {
            Dictionary<string, string> extra = new Dictionary<string, string>
            {
                { key, value }
            };

            return TrackTime(eventName, extra);
        }
    }
}
