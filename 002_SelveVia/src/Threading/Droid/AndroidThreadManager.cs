/*
 * Detects calls made off Android's main thread and reports them without throwing, by comparing the
 * calling thread's Looper with the main one.
 */
using Android.OS;
using SelveVia.Interfaces;
using System;
using System.Runtime.CompilerServices;

namespace SelveVia.Threading.Droid
{
    public class AndroidThreadManager : IThreadManager
    {
        public bool IsOnMainThread()
        {
            // A thread with no Looper gets null here, which never equals MainLooper, so it counts
            // as off the main thread.
            var looper = Looper.MyLooper();
            if (looper == Looper.MainLooper)
            {
                return true;
            }
            return false;
        }

        public void EnsureUIThread([CallerMemberName] string caller = null)
        {
            var looper = Looper.MyLooper();
            if (looper != Looper.MainLooper)
            {
                var ex = new Exception($"Call {caller} was not made on the UI Thread!");
                var metric = Container.Get<IMetricReporting>();
                metric.Report(ex, MetricReporting.SelveViaSeverity.Info);
            }
        }
    }
}
