namespace SelveVia.Forms
{
	public static class GlobalConstants
	{
		/// <summary>
		/// This field is used for storing basic identifiers in the custom notification class for deciding what action to perform after the notification is received.
		/// </summary>
		public const string SerializedNotification = "SerializedNotification";
		/// <summary>
		/// Paired with SerializedNotification as a key for data carried with a notification;
		/// renaming either value breaks notifications raised before the change.
		/// </summary>
		public const string PendingIntentAction = "PendingIntentAction";
		/// <summary>
		/// Prefix for embedded resource names; the trailing period lets a folder and file name be
		/// appended directly.
		/// </summary>
		public const string EmbeddedResourceIdPath = "SelveVia.Resources.embedded.";
		// 2 minute timeout period for syncing with server to allow for all data to be pulled when on slower connections
		public const int SyncAttemptTimeoutInMs = 120000;
		/// <summary>
		/// Minutes before a delivery at which the reminder notification is raised.
		/// </summary>
		public const int MinutesPriorToDeliveryNotificationReminder = 30;

		/// <summary>
		/// Upper bound in seconds on waiting for the server version check, so startup does not hang
		/// on a slow link.
		/// </summary>
		public const int MaximumSecondsToWaitForServerVersionCheckResponse = 10;
		
		/// <summary>
		/// Minimum gap in days between server checks for a requested startup action.
		/// </summary>
		public const int DaysAllowedBetweenRequestedStartupActionServerCheck = 1;

		// We don't have a prebuilt way to determine the android version numbers with this info, so that's how we're stuck parsing the version whose core code we care about
		public const string AndroidJellyBeanVersionNumber = "4.1";
		public const string AndroidJellyBeanMr1VersionNumber = "4.2";
		public const string AndroidJellyBeanMr2VersionNumber = "4.3";
		public const string AndroidKitKatVersionNumber = "4.4";
	}
}
