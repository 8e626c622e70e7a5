// Stand-in for Microsoft.AppCenter: Start records the app secret and the services started;
// Analytics.TrackEvent and Crashes.TrackError record each event and error (with a copy of its
// properties) in order, for the host and the tests to read.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }

        public static IReadOnlyList<Type> StartedServices { get; private set; } = Array.Empty<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            StartedServices = services;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static ConcurrentQueue<(string Name, IDictionary<string, string> Properties)> TrackedEvents { get; } =
            new ConcurrentQueue<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            TrackedEvents.Enqueue((name, properties == null ? null : new Dictionary<string, string>(properties)));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static ConcurrentQueue<(Exception Error, IDictionary<string, string> Properties)> TrackedErrors { get; } =
            new ConcurrentQueue<(Exception, IDictionary<string, string>)>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            TrackedErrors.Enqueue((exception, properties == null ? null : new Dictionary<string, string>(properties)));
        }
    }
}
