using SelveVia.Models;

namespace SelveVia.DTOs
{
    /// <summary>
    /// A timed event of a ticket; times are ISO 8601 UTC.
    /// </summary>
    public class RecordedTimedEventDto
    {
        public TimedEventType EventType { get; set; }

        public string EventTimeUtc { get; set; }

        public string WhenRecordedUtc { get; set; }

        public RecordMode RecordMode { get; set; }
    }
}
