// Stand-in for Android.Runtime of Mono.Android: the binding attributes, the resource id fix-up and
// the hook that sees exceptions no code caught on the main thread.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Keeps a type from the linker; nothing is linked here.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>On a phone this copies the ids of library resources into the app's Resource
        /// class; the app here links no Android library with resources, so there is nothing to copy.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised for an exception that escaped an action run on the main thread.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void RaiseUnhandled(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            if (!args.Handled)
            {
                Console.Error.WriteLine("FATAL EXCEPTION on the main thread: " + exception);
            }
        }
    }
}
