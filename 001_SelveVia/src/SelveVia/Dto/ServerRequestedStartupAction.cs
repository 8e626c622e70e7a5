/*
 * Holds a command the server asks to run at startup; the ISO 8601 time string is parsed on every
 * read, and IsRecent is true only for times under one day old.
 */
using System;

namespace SelveVia.Dto
{
    public class ServerRequestedStartupAction {
        public int RemoteCommandCodeId { get; set; }
        public string Message { get; set; }
        public string ServerDateTimeUtcIso8601 { get; set; }
        public DateTime? ServerDateTimeUtc { get => ServerDateTimeUtcIso8601.FromIso8601Nullable(); }
        public bool IsRecent {
            get {
                if (ServerDateTimeUtc.HasValue) {
                    return ServerDateTimeUtc.Value > DateTime.UtcNow - TimeSpan.FromDays(1);
                }
                return false;
            }
        }
    }
}
