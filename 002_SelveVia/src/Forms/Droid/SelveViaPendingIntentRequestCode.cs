namespace SelveVia.Forms.Droid
{
    /// <summary>
    /// Represents arguments that can come with a pending
    /// intent when it is sent to Android
    /// </summary>
    public enum SelveViaPendingIntentRequestCode
    {
        /// <summary>
        /// Stored as an int in the intent extra, and DelayedNotification is also the alarm's
        /// request code, so reordering these breaks alarms already scheduled.
        /// </summary>
        BackgroundSync,
        DelayedNotification
    }
}
