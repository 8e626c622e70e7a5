/*
 * Base application class that reacts to lifecycle events and reports start, sleep and resume to
 * metric reporting. On sleep it hides any spinner and toast before raising EnteringBackground. On
 * resume it lets the barcode scanner or camera manager handle the return if one of them sent the
 * app to the background, and otherwise defers to the subclass's inactivity check. It also offers
 * helpers for styling the navigation bar and for replacing the main page with an error page when
 * initialization fails.
 */
using System;
using Xamarin.Forms;
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Managers;

namespace SelveVia.Forms
{
    public abstract class XamarinFormsAppBase : Application
    {
        public event Action EnteringBackground;

        protected override void OnStart()
        {
            base.OnStart();
            // TryGet with ?. lets OnStart run even when no metric reporter is registered, while
            // OnSleep and OnResume call Get directly.
            Container.TryGet<IMetricReporting>()?.Track("XamarinFormsAppBase", "Method:", "OnStart");
        }

        /// <summary>
        /// Being async void, this method is not awaited by the platform; EnteringBackground is
        /// raised only after both hide tasks finish.
        /// </summary>
        protected override async void OnSleep()
        {
            base.OnSleep();
            Container.Get<IMetricReporting>().Track("XamarinFormsAppBase", "Method:", "OnSleep");
            await Container.Get<IPopup>().HideSpinner();
            await Container.Get<IPopup>().HideToast();

            EnteringBackground?.Invoke();
        }

        protected override void OnResume()
        {
            base.OnResume();

            Container.Get<IMetricReporting>().Track("XamarinFormsAppBase", "Method:", "OnResume");
            Container.Get<IBackgroundLogic>().ReactToForeground();

            IBarcodeScanner barcodeScanner = Container.TryGet<IBarcodeScanner>();
            CameraBackgroundManager photoStorageManager = Container.TryGet<CameraBackgroundManager>();

            // The scanner is checked first, so if both flags are set only the scanner handles the
            // resume; the login-flow check runs only when neither one started the backgrounding.
            if (barcodeScanner != null && barcodeScanner.InitiatedBackgroundingOfApp == true)
            {
                barcodeScanner.HandleAppResume();
            }
            else if (photoStorageManager?.InitiatedBackgroundingOfApp == true)
            {
                photoStorageManager.HandleAppResume();
            }
            else
            {
                GoToLoginFlowIfInactiveOnResume();
            }
        }
        
        protected abstract void GoToLoginFlowIfInactiveOnResume();

        protected void StyleNavigationPage(NavigationPage navigationPage)
        {
            navigationPage.BarTextColor = Color.White;
            // Only non-Android systems get a black bar background; Android keeps its default.
            if (Container.Get<IDevice>().OperatingSystem != "Android")
            {
                navigationPage.BarBackgroundColor = Color.Black;
            }
        }

        protected void ShowCriticalErrorMessageForInitFailure(Exception e)
        {
            Container.Get<IMetricReporting>().Report(e, SelveViaSeverity.Warning);

            ContentPage errorPage = new ContentPage();
            // The full exception text, stack trace included, is appended so it appears on screen.
            string errorMessage = "A critical error has occurred. Please contact selvevia support with this information\n" + e.ToString();
            ScrollView errorContentView = new ScrollView();
            StackLayout errorContentStackLayout = new StackLayout();
            errorContentStackLayout.Children.Add(new Label { Text = errorMessage });
            errorContentView.Content = errorContentStackLayout;
            errorPage.Content = errorContentView;
            NavigationPage errorNavigationPage = new NavigationPage(errorPage);
            MainPage = errorNavigationPage;
        }
    }
}
