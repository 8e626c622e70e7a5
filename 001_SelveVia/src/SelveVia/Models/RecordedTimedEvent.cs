using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SelveVia.Date;

namespace SelveVia.Models
{
    /// <summary>
    /// Something like start ticket / or sales valve on / sales valve off.
    /// Which can be sent to the web service as a collection designates the list of timed events
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Details}")]
    public class RecordedTimedEvent
    {
        //category of event, in this case we are looking to the location web
        //service for TIMED event category
        public TimedEventType EventType { get; set; }

        //This is UTC system date time, not the GPS time from location web service.
        //We need to record the state of what system was capturing the
        //time to translate it into local (GPS) system
        public DateTime EventTimeUtc { get; set; }

        //When device is in offline mode and saves ticket information
        //this date time will allow system to record true system time and since everything
        //is stored and collected in Utc in ticket, this will give the time
        //the ticket was saved on the device
        public DateTime WhenRecordedUtc { get; set; }

        /// <summary>
        /// Records how the event was captured, together with WhenRecordedUtc.
        /// </summary>
        public RecordMode RecordMode { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public string Details => $"{EventType} at {EventTimeUtc}";

        public override string ToString()
        {
            return Details;
        }
    }

        public static class RecordedTimedEventExtensions
    {
        /// <summary>
        /// When an event type appears more than once, this returns the first one in list order, and
        /// it returns null if the type is missing.
        /// </summary>
        public static DateTime? EventTimeUtcFor(this List<RecordedTimedEvent> events, TimedEventType eventType)
        {
            return events.FirstOrDefault(item => item.EventType == eventType)?.EventTimeUtc;
        }

        public static DateTime? EventTimeLocal(this List<RecordedTimedEvent> events, TimedEventType eventType, int timeZoneId)
        {
            var utcTime = EventTimeUtcFor(events, eventType);
            if (!utcTime.HasValue) return null;
            // The time zone id is passed straight to UtcToLocalDateTime, and null is returned when
            // no event of the type exists.
            return utcTime.Value.UtcToLocalDateTime(timeZoneId);
        }
    }
}
