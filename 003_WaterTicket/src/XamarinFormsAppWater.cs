/*
 * Starts the water ticket app. It builds the containers, loads shared user data and strings,
 * resets the local lockout, shows the home flow in a navigation page and then runs the login flow;
 * any failure after the critical containers shows a critical error. On resume it runs login again
 * under timing conditions, and returns to the home page if a different user logs in.
 */
using System;
using SelveVia;
using SelveVia.Flows;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using WaterTicket.Flows;
using Xamarin.Forms;

namespace WaterTicket
{
    public class XamarinFormsAppWater : XamarinFormsAppBase
    {
        #region Initialization

        public XamarinFormsAppWater(IContainerBuilder containerBuilder)
        {
            Initialize(containerBuilder);
        }

        private async void Initialize(IContainerBuilder containerBuilder)
        {
            // foreground
            containerBuilder.CreateCriticalContainers();
            // CreateCriticalContainers runs outside the try, so only the later steps report
            // through the critical error message.
            try
            {
                containerBuilder.CreateNoncriticalContainers(null);

                await Container.Get<ILocalDataBase>().LoadSharedUserData();

                // Get strings manager
                Container.Get<StringsManagerBase>()
                    .AddStringsFromCsv("SelveVia.Resources.embedded.SharedStrings.csv",
                        typeof(Container));

                // clear failure db in case it died
                if (Container.Has<IPasswordLoginManager>())
                {
                    var manager = Container.Get<IPasswordLoginManager>();
                    manager.ResetLocalLockoutAfterPhoneRestart();
                }
				
				var flow = new HomeFlowWater();
                ThreadCheckingNavigation threadCheckingContainer = Container.Get<INavigation>() as ThreadCheckingNavigation;
				var navigationPage = new NavigationPage(flow.StartFlow());
                StyleNavigationPage(navigationPage);
				MainPage = navigationPage;
                // The container's navigation is a ThreadCheckingNavigation wrapper. Pointing it at
                // the new main page's navigation here lets flows that call
                // Container.Get<INavigation>() act on this stack.
                threadCheckingContainer.ActualImplementation = this.MainPage.Navigation;

                LoginFlowWater loginFlow = new LoginFlowWater();

                // Login starts only after the home page is in place.
                await loginFlow.StartFlow(true);
            }
            catch (Exception ex)
            {
                ShowCriticalErrorMessageForInitFailure(ex);
            }
        }

        #endregion

        protected override void GoToLoginFlowIfInactiveOnResume()
        {
            if (!PinLoginFlowBase.IsActive && !PinLoginFlowBase.IsPermissionPopupVisible)
            {
                // Example: if the permission popup was hidden 3 seconds ago, no login flow starts.
                if ((DateTime.UtcNow - PinLoginFlowBase.LastTimePermissionPopupHid).TotalSeconds > 5)
                {
                    var loginFlow = new LoginFlowWater();
                    loginFlow.AfterFinished += HandleLoginFinishedOnResume;
                    loginFlow.StartFlow(true);
                }
            }
        }

        void HandleLoginFinishedOnResume(object sender, EventArgs args)
        {
            var flow = sender as PinLoginFlowBase;
            // When a different user logs in on resume, the stack goes back to the home page.
            if (flow.LoggedInAsDifferentUser)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Container.Get<INavigation>().PopToRootAsync();
                });
            }
        }
    }
}
