using System;
using SelveVia.Interfaces;

namespace SelveVia.Shared
{
    /// <summary>
    /// Date and time of the device, read from the system's local time zone on each call.
    /// </summary>
    public class SelveViaDateAndTime : IDateAndTime
    {
        public ITimeZoneInfo LocalTimeZone => new SystemTimeZoneInfo(TimeZoneInfo.Local);

        private class SystemTimeZoneInfo : ITimeZoneInfo
        {
            private readonly TimeZoneInfo timeZone;

            public SystemTimeZoneInfo(TimeZoneInfo timeZone)
            {
                this.timeZone = timeZone;
            }

            /// <summary>
            /// The zone id, e.g. "America/Denver".
            /// </summary>
            public string GeographicName => timeZone.Id;

            public TimeSpan BaseUtcOffset => timeZone.BaseUtcOffset;
        }
    }
}
