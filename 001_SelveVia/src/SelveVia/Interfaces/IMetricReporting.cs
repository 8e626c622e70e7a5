/*
 * Reports analytics: initialize, identify a user with user data, track named events with optional
 * properties, report exceptions with a severity that defaults to Warning, and time events.
 */
using System;
using System.Collections.Generic;
using SelveVia.MetricReporting;

namespace SelveVia.Interfaces
{
    public interface IMetricReporting
    {
        string APP_ID_KEY { get; }
        void Initialize();
        void Identify(string uid, Dictionary<string, string> userData);
        void Track(string eventName);
        void Track(string eventName, Dictionary<string, string> properties);
        void Track(string eventName, string key, string value);
        void Report(Exception e, SelveViaSeverity severity = SelveViaSeverity.Warning);
        void Report(Exception e, Dictionary<string, string> extraData, SelveViaSeverity severity = SelveViaSeverity.Warning);
        void Report(Exception e, string key, string value, SelveViaSeverity severity = SelveViaSeverity.Warning);
        
        /// <summary>
        /// The returned IDisposable lets a using block mark the span of time being tracked.
        /// </summary>
        IDisposable TrackTime(string eventName, Dictionary<string, string> extraData = null);

        IDisposable TrackTime(string eventName, string key, string value);
    }
}
