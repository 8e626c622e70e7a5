/*
 * Holds one sync progress report: a message, an optional percentage and step display flags.
 */
namespace SelveVia.Forms
{
    public class SyncProgressUpdate
    {
        public string Message { get; set; }
        public bool ShowStep { get; set; } = true;
        public bool IncrementStep { get; set; } = true;
        public int? Percentage { get; set; }
    }
}
