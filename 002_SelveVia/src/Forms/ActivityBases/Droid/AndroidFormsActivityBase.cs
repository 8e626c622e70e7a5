using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Runtime;
using Android.Views.InputMethods;
using Android.Views;

using ZXing.Mobile;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;

using Plugin.Permissions;

using SelveVia.Interfaces;
using SelveVia.Pages;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Forms.ContainerModels.Droid;

namespace SelveVia.Forms.ActivityBases.Droid
{
    [Activity(Label = "AndroidFormsActivityBase")]
	public abstract class AndroidFormsActivityBase : FormsApplicationActivity
	{
        protected abstract int AppTheme { get; } 
        // on android, iOS, activites/ViewControllers are not resolved by Container. Therefore container is initialized to be
        // empty and gradually other containers are built up corresponding to activities. This is the reason for an
        //  agregated container builder, as in the services

        protected override void OnCreate(Bundle bundle)
        {
            // The theme and action bar feature must be set before base.OnCreate, because the
            // window is built there.
            base.SetTheme(AppTheme);
            base.RequestWindowFeature(WindowFeatures.ActionBar);
            base.OnCreate(bundle);
            // used for popups - SelveVia.Components
            Rg.Plugins.Popup.Popup.Init(this, bundle);
            CrossCurrentActivity.Current.Activity = this;

            AndroidApplicationStatus.ActivityCreated();
            AndroidApplicationStatus.OnlyUsingForms = true;
            AndroidApplicationStatus.ChangeActivity(this);

            // crossplatform projects require init. that is done in bundle by using init
            CrossCurrentActivity.Current.Init(this, bundle);

            // try not to use Xamarin Essentials, and if its used, call it as late as possible, just prior to consuming.
            Xamarin.Essentials.Platform.Init(this, bundle);

            // Forms must be set up before maps, the application load and the container lookups
            // further down.
            Xamarin.Forms.Forms.Init(this, bundle);

            // used for Bar Code
            MobileBarcodeScanner.Initialize(Application);

            AccessPropertiesToForceDllLoading();

            // Used to activate maps
            Xamarin.FormsMaps.Init(this, bundle);

            // The container builder must exist before CreateApplication, which may resolve
            // services through Container.
            CreateContainerBuilderIfNecessary();

            var app = CreateApplication();
            LoadApplication(app);



            // Adjust UIWindow for the soft keyboard
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>()
                .UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            // schedule sync at launch, but only at task root.
            if (this.IsTaskRoot && Container.Has<IBackgroundLogic>())
            {
                Container.Get<IBackgroundLogic>().ScheduleNextBackgroundSync();
            }

            Container.Get<IMetricReporting>().TrackMethod();
        }

        /// <summary>
        /// Just access a member of Color
        /// </summary>
        private void AccessPropertiesToForceDllLoading()
        {
            // Reads a Forms type so its assembly stays referenced and loaded.
            Xamarin.Forms.Color dontAlwaysOptimizeThisAwayJustInCase = Color.GhostWhite;
        }

        protected override void OnResume()
        {
            base.OnResume();
            AndroidApplicationStatus.ActivityResumed();
            AndroidApplicationStatus.ChangeActivity(this);

            // On Resume is called only when app is fully launched, and all containers are already built.
            // Good to check here, in case app was opened with a lot of time in between and operating system killed it.
            // However, the main test applies already to forms main activity. 
            // When application enters states where it can be killed, dictionaries are garbage collected as well.
            CreateContainerBuilderIfNecessary();
            
            if (AndroidApplicationStatus.ShouldContainersBeRebuilt)
            {
                AndroidApplicationStatus.ContainerBuilder.CreateCriticalContainers();
                AndroidApplicationStatus.ContainerBuilder.CreateNoncriticalContainers();
            }
            Container.Get<IMetricReporting>().TrackMethod(nameof(AndroidFormsActivityBase));

            (GetTopContentPage() as SelveViaPageBase)?.OnResume();
        }

        /// <summary>
        /// Writes the exception text to the last-crash file after creating the database folder.
        /// </summary>
        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string allText = (e.ExceptionObject as Exception).ToString();
            string file = Container.Get<IPathManager>().LastCrashFileName;

            string folder = Container.Get<IPathManager>().DatabaseFolder;
            Container.Get<IFileOperations>().CreateDirectory(folder);

            File.WriteAllText(file, allText);
        }

        /// <summary>
        /// async void: once the first await yields, the base pause has already returned, so the
        /// popups may close after the activity is paused.
        /// </summary>
        protected override async void OnPause()
        {
            base.OnPause();
            await Container.Get<IPopup>().HideMessageBox();
            await Container.Get<IPopup>().HideSpinner();
            await Container.Get<IPopup>().HideToast();

            var popupNavigation = PopupNavigation.Instance;
            if (popupNavigation.PopupStack.Count > 0)
            {
                try
                {
                    // The IndexOutOfRangeException from closing popups is ignored, so the pause
                    // goes on to mark the activity as paused.
                    await popupNavigation.PopAllAsync(true);
                }
                catch (System.IndexOutOfRangeException)
                {
                    /*
                        On Samsung Galaxy S8 and anything below Android 10 in rare cases yet to be understood
                        there is threading issue with the popup.
                        So far nothing works as it should all the time, so wrapped in try.
                     */
                }
            }
            AndroidApplicationStatus.ActivityPaused();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                // Essentials, the base activity and the Permissions plugin each get the result; an
                // InvalidOperationException from any of them is dropped.
                Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults); 
            }
            catch (InvalidOperationException)
            {

            }
        }

        //  Required for Rg.Plugins.Popup.Plugin
        public override void OnBackPressed()
        {
            // Lets an open popup handle the back key first, and falls back to the normal back
            // behaviour.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        protected abstract Xamarin.Forms.Application CreateApplication();
        protected abstract IContainerBuilder CreateContainerBuilder();

        private void CreateContainerBuilderIfNecessary()
        {
            if (AndroidApplicationStatus.ContainerBuilder == null)
            {
                AndroidApplicationStatus.ContainerBuilder = CreateContainerBuilder();
            }
        }

        private static Xamarin.Forms.ContentPage GetTopContentPage() 
        {
            var navigationService = Container.Get<Xamarin.Forms.INavigation>();

            Xamarin.Forms.ContentPage topPage = null;
            // Modal pages are above the navigation stack, so they are checked first; the result is
            // null when the top page is not a ContentPage.
            if (navigationService.ModalStack.Any())
            {
                topPage = navigationService.ModalStack.Last() as Xamarin.Forms.ContentPage;
            }
            else if (navigationService.NavigationStack.Any())
            {
                topPage = navigationService.NavigationStack.Last() as Xamarin.Forms.ContentPage;
            }
            return topPage;
        }
    }
}
