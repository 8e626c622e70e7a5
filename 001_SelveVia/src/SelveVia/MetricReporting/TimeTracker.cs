/*
 * Starts a Stopwatch when constructed and runs the OnDispose callback when disposed, so a using
 * block can time the code inside it.
 */
using System;
using System.Diagnostics;

namespace SelveVia.MetricReporting
{
    public class TimeTracker : IDisposable
    {
        public Action OnDispose;
        
        private TimeSpan? lastOutput;

        private readonly Stopwatch _stopwatch;

        public TimeSpan ElapsedTime
        {
            get { return _stopwatch.Elapsed; }
        }

        public TimeTracker()
        {
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        public void OutputTime(string header)
        {
            var span = ElapsedTime;
            lastOutput = span;
        }

        public void Dispose()
        {
            // Stopping the watch first freezes ElapsedTime, so the callback reads the final
            // duration.
            _stopwatch.Stop();
            OnDispose?.Invoke();
        }
    }
}
