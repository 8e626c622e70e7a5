/*
 * Base for platform notification-hub clients. Subclasses hold the device token and do the actual
 * register and unregister calls, while this class decides which of the two to run.
 * RefreshDeviceSubscriptionTags reads IsEnabled, which comes from the pin login manager's company
 * registration state. It then either removes the current token's registration or creates or
 * updates the tag registration. UserSubscriptionTags builds one tag per known user's server id.
 * SaveRegistrationTokenLocally stores a token through the abstract CurrentToken setter and reports
 * a failure instead of throwing it.
 */
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using System.Collections.Generic;
using System.Linq;
using System;
using SelveVia.ErrorHandling;
using SelveVia.MetricReporting;
using System.Threading.Tasks;

namespace SelveVia.Notifications
{
    public abstract class AzureNotificationHub : IAzureNotificationHub
    {
        private const string UserTag = "UserId";

        public abstract bool IsRegistered { get; }

        protected const string TokenKey = "CurrentToken";

        public abstract object CurrentToken { get; set; }

        private string EnvironmentPrefix = "";

        /// <summary>
        /// Detemines if this notification hub can send notifications or not
        /// </summary>
        public bool IsEnabled
        {
            // Sending is enabled only while IsRegisteredWithCompany is false.
            get { return Container.Get<IPinLoginManager>().IsRegisteredWithCompany == false; }
        }

        protected abstract string NotificationHubName { get; }

        protected abstract string ListenConnectionString { get; }

        protected abstract string TemplateBody { get; }

        protected virtual string[] SubjectTags { get { return null; } }

        protected string[] UserSubscriptionTags
        {
            get
            {
                var userTags = new List<string>();

                // If GetAllUsers returns null, users is null and the foreach below throws
                // NullReferenceException.
                var users = Container.Get<IPinLoginManager>().GetAllUsers()?.Select(x => x.UserServerId).ToArray();

                foreach (var user in users)
                {
                    // With the empty prefix, a user whose server id is 42 gives the tag
                    // "UserId:42".
                    userTags.Add($"{EnvironmentPrefix}{UserTag}:{user}");
                }

                return userTags.ToArray();
            }
        }

        protected abstract bool IsRefreshedToken(object newTokenAsObject);

        protected abstract Task<GeneralResponse> CreateOrUpdateTagSubscriptionRegistration(object tokenObject = null);

        public abstract Task<GeneralResponse> UnregisterCurrentTokenDeviceHandleFromAzureNotificationHub();

        public abstract void HandleNativePushNotificationToken(object tokenObject);

        /// <summary>
        /// This will check the state of the Notification Hup and make sure we are registered
        /// If Notifications are disabled and we are registered, we will unregister
        /// Otherwise, we will make sure we are registered with the current service credentials
        /// </summary>
        public async Task<GeneralResponse> RefreshDeviceSubscriptionTags(bool forceRefresh = false)
        {

            // Task.Run runs the register or unregister work on the thread pool rather than on the
            // calling thread.
            var result = await Task.Run(async () =>
            {
                // The response stays successful both when nothing is done and after unregistering,
                // because the unregister result is discarded.
                var response = GeneralResponse.SuccessfulResponse;

                // Unregister since it is being disabled
                if (IsEnabled == false && IsRegistered)
                {
                    await UnregisterCurrentTokenDeviceHandleFromAzureNotificationHub();
                }
                // Register to receive messages
                else if (IsEnabled || forceRefresh)
                {
                    // Reached when the hub is enabled, or when forceRefresh is set and the hub is
                    // disabled but not registered. A disabled hub that is still registered always
                    // takes the unregister branch, even when forceRefresh is set.
                    response = await CreateOrUpdateTagSubscriptionRegistration();
                }

                return response;
            });

            return result;
        }

        protected void SaveRegistrationTokenLocally(object token)
        {
            try
            {
                CurrentToken = token;
            }
            catch (Exception e)
            {
                var metricDetails = new Dictionary<string, string>
                {
                    {"Method", "AzureNotificationHub.SaveRegistrationTokenLocally"},
                    {"Reason", "Attempt to save token value: " + token}
                };
                metricDetails.Add("CurrentData", CurrentToken?.ToString() ?? "");
                metricDetails.Add("Class", nameof(AzureNotificationHub));

                // The failure is reported as Critical and not rethrown, so the caller carries on
                // as if the token had been saved.
                Container.Get<IMetricReporting>().Report(e, SelveViaSeverity.Critical);
            }

        }
    }
}
