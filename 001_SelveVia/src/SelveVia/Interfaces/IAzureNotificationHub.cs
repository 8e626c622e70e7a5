/*
 * Handles push notification registration: a native token object is passed in, device subscription
 * tags are refreshed (optionally forced), and the current token's device handle can be
 * unregistered, with results returned as GeneralResponse.
 */
using System.Threading.Tasks;
using SelveVia.ErrorHandling;

namespace SelveVia.Interfaces
{
    public interface IAzureNotificationHub
    {
        bool IsEnabled { get; }
        bool IsRegistered { get; }
        object CurrentToken { get; set; }

        void HandleNativePushNotificationToken(object tokenObject);
        Task<GeneralResponse> RefreshDeviceSubscriptionTags(bool forceRefresh = false);
        Task<GeneralResponse> UnregisterCurrentTokenDeviceHandleFromAzureNotificationHub();
    }
}
