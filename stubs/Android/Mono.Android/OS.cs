// Stand-in for Android.OS of Mono.Android. The main thread is real: Looper.MainLooper runs a
// dedicated thread that works off a queue, with a SynchronizationContext that posts to that queue,
// so awaits started on it come back to it. Build answers from the phone the host plays.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using StandIn.Device;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        private static Looper current;

        private static readonly Lazy<Looper> main = new Lazy<Looper>(StartMainLooper);

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        private Thread thread;

        private Looper()
        {
        }

        /// <summary>The looper of the app's main (UI) thread; started on first use.</summary>
        public static Looper MainLooper => main.Value;

        /// <summary>The looper of the calling thread, or null when it has none.</summary>
        public static Looper MyLooper()
        {
            return current;
        }

        public Thread Thread => thread;

        private static Looper StartMainLooper()
        {
            var looper = new Looper();
            var started = new ManualResetEventSlim();
            looper.thread = new Thread(() =>
            {
                current = looper;
                SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(looper));
                started.Set();
                foreach (var action in looper.queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        // The uncaught exception goes to the hook and the loop goes on with the
                        // next action, whereas on Android an unhandled main-thread exception ends
                        // the app.
                        Android.Runtime.AndroidEnvironment.RaiseUnhandled(ex);
                    }
                }
            });
            looper.thread.Name = "main";
            looper.thread.IsBackground = true;
            looper.thread.Start();
            started.Wait();
            return looper;
        }

        internal void Enqueue(Action action)
        {
            queue.Add(action);
        }
    }

    /// <summary>Posts work to a looper's queue, at once or after a delay.</summary>
    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public Looper Looper => looper;

        public bool Post(Action action)
        {
            looper.Enqueue(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0)
            {
                return Post(action);
            }
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                looper.Enqueue(action);
            });
            timer.Change(delayMillis, Timeout.Infinite);
            return true;
        }
    }

    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper looper;

        public LooperSynchronizationContext(Looper looper)
        {
            this.looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            looper.Enqueue(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.MyLooper() == looper)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                looper.Enqueue(() =>
                {
                    try { d(state); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    /// <summary>A key-value bag passed between components.</summary>
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public bool ContainsKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public object Get(string key)
        {
            return Values.TryGetValue(key, out var value) ? value : null;
        }

        public void PutString(string key, string value)
        {
            Values[key] = value;
        }

        public string GetString(string key)
        {
            return Get(key) as string;
        }

        public ICollection<string> KeySet()
        {
            return Values.Keys;
        }
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public static class SystemClock
    {
        /// <summary>Milliseconds since the phone booted, counting sleep.</summary>
        public static long ElapsedRealtime()
        {
            return Environment.TickCount64;
        }
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        VanillaIceCream = 35
    }

    /// <summary>What the phone says about itself.</summary>
    public static class Build
    {
        /// <summary>
        /// Fixed strings, not taken from the host.
        /// </summary>
        public static string Manufacturer => "Google";

        public static string Model => "Pixel (host)";

        public static string Hardware => "host";

        public static class VERSION
        {
            /// <summary>The user-visible version, e.g. "13" or "8.1.0".</summary>
            public static string Release
            {
                get
                {
                    var v = HostDevice.OsVersion;
                    return v.Minor == 0 && v.Build <= 0 ? v.Major.ToString() : v.ToString();
                }
            }

            public static BuildVersionCodes SdkInt
            {
                get
                {
                    var v = HostDevice.OsVersion;
                    // Worked out from the host's version, e.g. 8.1 gives OMr1, 10 gives 10 + 19 =
                    // 29 and 14 gives 14 + 20 = 34.
                    switch (v.Major)
                    {
                        case 4: return BuildVersionCodes.Kitkat;
                        case 5: return v.Minor >= 1 ? BuildVersionCodes.LollipopMr1 : BuildVersionCodes.Lollipop;
                        case 6: return BuildVersionCodes.M;
                        case 7: return v.Minor >= 1 ? BuildVersionCodes.NMr1 : BuildVersionCodes.N;
                        case 8: return v.Minor >= 1 ? BuildVersionCodes.OMr1 : BuildVersionCodes.O;
                        case 9: case 10: case 11: return (BuildVersionCodes)(v.Major + 19);
                        // Android 12L also reports major version 12 with API level 32, but every
                        // 12 gives S here.
                        case 12: return BuildVersionCodes.S;
                        default: return v.Major < 4 ? (BuildVersionCodes)(v.Major * 4) : (BuildVersionCodes)(v.Major + 20);
                    }
                }
            }
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1
    }

    /// <summary>Keeps count of the wake locks held, which is what keeps the CPU on.</summary>
    public class PowerManager : Java.Lang.Object
    {
        private int held;

        public int HeldWakeLocks => held;

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
        {
            return new WakeLock(this, tag);
        }

        public class WakeLock : Java.Lang.Object
        {
            private readonly PowerManager owner;

            internal WakeLock(PowerManager owner, string tag)
            {
                this.owner = owner;
                Tag = tag;
            }

            public string Tag { get; }

            public bool IsHeld { get; private set; }

            public void Acquire()
            {
                // A second Acquire of a held lock does nothing, so one Release frees it; Android
                // wake locks are reference-counted by default and need one release per acquire.
                if (!IsHeld)
                {
                    IsHeld = true;
                    Interlocked.Increment(ref owner.held);
                }
            }

            public void Release()
            {
                if (!IsHeld)
                {
                    throw new Java.Lang.Exception("WakeLock under-locked " + Tag);
                }
                IsHeld = false;
                Interlocked.Decrement(ref owner.held);
            }
        }
    }
}
