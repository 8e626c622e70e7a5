namespace SelveVia.Dto
{
    /// <summary>
    /// The app version and platform a device reports, with the ticks of its last full sync (0 for
    /// none).
    /// </summary>
    public class AppUpdateStatus
    {
        public string Version { get; set; }

        public string OperatingSystemName { get; set; }

        public string OperatingSystemVersion { get; set; }

        public long LastSyncUtc { get; set; }
    }
}
