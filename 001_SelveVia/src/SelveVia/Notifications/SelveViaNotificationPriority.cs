namespace SelveVia.Notifications
{
    /// <summary>
    /// this is a map between the Android constants and the iOS constant, enabling cross-platform notification creation
    /// </summary>
    public enum SelveViaNotificationPriority
    {
        /// <summary>
        /// A large negative value keeps the unset case well below every real priority level.
        /// </summary>
        Unspecified = -1000,    // Signifies that a priority hasn't been set
        None = 0,               // Notification importance: used for statically unimportant notifications
        Min = 1,                // Notification importance: used for the scrolling through all available channels
        Low = 2,                // Notification importance: Unused
        Default = 3,            // Notification importance: used for showing up, but not intruding

        // MORE INTERESTING NOTIFICATIONS
        High = 4,               // Notification importance: used for most interesting notifications, peeks onto the screen
        Max = 5,                // Notification importance: used for the most interesting notifications and demands user attention
    }

}
