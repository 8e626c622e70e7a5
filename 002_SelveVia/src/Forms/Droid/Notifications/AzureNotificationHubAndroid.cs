using System;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Forms.BackgroundService.Droid;
using Xamarin.Essentials;

namespace SelveVia.Forms.Droid.Notifications
{
    /// <summary>
    /// This is the implementation of AzureNotificationHub for Android devices.
    /// All platform-specific implementation for native Android behavior should be done within this class.
    /// </summary>
    public abstract class AzureNotificationHubAndroid : SelveVia.Notifications.AzureNotificationHub
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SelveVia.Forms.Droid.Notifications.AzureNotificationHubAndroid"/> class.
        /// </summary>
        protected AzureNotificationHubAndroid() : base() { }

        #endregion

        #region properties

        /// <summary>
        /// Gets the template body.
        /// </summary>
        /// <value>The template body.</value>
        protected override string TemplateBody { get => @"{""data"":{""title"":""$(title)"",""message"":""$(message)""}}"; }

        /// <summary>
        /// Gets or sets the current token.
        /// </summary>
        /// <value>The current token.</value>
        public override object CurrentToken { get => Preferences.Get(nameof(CurrentToken), string.Empty); set => Preferences.Set(nameof(CurrentToken), (string)value); }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:SelveVia.Forms.Droid.Notifications.AzureNotificationHubAndroid"/> is registered.
        /// </summary>
        /// <value><c>true</c> if is registered; otherwise, <c>false</c>.</value>
        public override bool IsRegistered { get => CurrentToken != null && !string.IsNullOrWhiteSpace(CurrentToken as string); }
        #endregion

        #region methods

        /// <summary>
        /// Handles the native push notification token.
        /// </summary>
        /// <param name="tokenObject">Token object.</param>
        public async override void HandleNativePushNotificationToken(object tokenObject)
        {
            // Callers cannot await this method. The work runs on a thread-pool thread.
            if (tokenObject != null)
            {
                await Task.Run(async () =>
                {
                    var token = tokenObject as string;

                    // Null, non-string and blank tokens are ignored, and the stored token stays
                    // unchanged.
                    if (token != null && !string.IsNullOrWhiteSpace(token))
                    {
                        // CurrentToken reads the "CurrentToken" preference, or an empty string if
                        // unset, and IsRegistered needs it non-blank. The old handle is
                        // unregistered only when one is stored and differs from the new one. An
                        // identical token is registered again without unregistering.
                        if (IsRegistered && IsRefreshedToken(tokenObject)) 
                        {
                            await UnregisterCurrentTokenDeviceHandleFromAzureNotificationHub();
                        }

                        // The new token is passed explicitly, and
                        // CreateOrUpdateTagSubscriptionRegistration falls back to the stored token
                        // only when given none.
                        GeneralResponse tokenRegistrationResponse = await CreateOrUpdateTagSubscriptionRegistration(tokenObject);
                        if (tokenRegistrationResponse.Succeeded)
                        {
                            SaveRegistrationTokenLocally(tokenObject);
                        }
                        else 
                        {
                            // After a failed registration, null is passed to
                            // SaveRegistrationTokenLocally instead of the new token.
                            SaveRegistrationTokenLocally(null);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Creates the or update tag subscription registration.
        /// </summary>
        /// <returns>The update tag subscription registration.</returns>
        /// <param name="tokenObject">Token object.</param>
        protected async override Task<GeneralResponse> CreateOrUpdateTagSubscriptionRegistration(object tokenObject = null)
        {
            GeneralResponse resultResponse = GeneralResponse.SuccessfulResponse;

            string androidToken = tokenObject as string ?? CurrentToken as string;

            return resultResponse;
        }

        /// <summary>
        /// Indicates that the given device handle is an updated version of the current device handle
        /// </summary>
        /// <returns><c>true</c>, if device handle was refreshed, <c>false</c> otherwise.</returns>
        /// <param name="token">Device handle.</param>
        protected override bool IsRefreshedToken(object token)
        {
            // Compared by string value. A non-string argument counts as null.
            return (token as string) != (CurrentToken as string);
        }

        /// <summary>
        /// Performs the unregistration of device handle
        /// </summary>
        /// <returns></returns>
        public async override Task<GeneralResponse> UnregisterCurrentTokenDeviceHandleFromAzureNotificationHub()
        {
            return GeneralResponse.SuccessfulResponse;
        }
        #endregion
    }
}
