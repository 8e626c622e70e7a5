// Stand-in for Xamarin.Forms.Platform.Android.FormsApplicationActivity: the activity that hosts a
// Forms application. LoadApplication makes the application current; the activity's lifecycle
// drives the application's: the first start starts it, a stop puts it to sleep, a start after a
// stop resumes it. As a phone's renderers do, it tells pages when they appear and disappear: the main
// page once started, a pushed page (the one under it disappears), a modal page and what shows again
// after a pop. Back goes to the top modal page, then to the main page, and then to the activity.
using System.Linq;
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        private Xamarin.Forms.Application application;

        private bool started;

        private bool sleeping;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (!Forms.IsInitialized)
            {
                throw new System.InvalidOperationException("Call Forms.Init (Activity, Bundle) before LoadApplication");
            }
            this.application = application;
            Xamarin.Forms.Application.SetCurrentApplication(application);
            application.PropertyChanging += (sender, args) =>
            {
                if (args.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                {
                    application.MainPage?.SendDisappearing();
                }
            };
            application.PropertyChanged += (sender, args) =>
            {
                if (started && args.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                {
                    application.MainPage?.SendAppearing();
                }
            };
            application.ModalPushing += (sender, args) => TopPage()?.SendDisappearing();
            application.ModalPushed += (sender, args) => args.Modal.SendAppearing();
            application.ModalPopping += (sender, args) => args.Modal.SendDisappearing();
            application.ModalPopped += (sender, args) => TopPage()?.SendAppearing();
            application.DescendantAdded += (sender, args) => Follow(args.Element as NavigationPage);
            Follow(application.MainPage as NavigationPage);
        }

        private static void Follow(NavigationPage navigationPage)
        {
            if (navigationPage == null)
            {
                return;
            }
            navigationPage.Pushed += (s, e) =>
            {
                var pages = navigationPage.Navigation.NavigationStack;
                if (pages.Count > 1)
                {
                    pages[pages.Count - 2].SendDisappearing();
                }
                e.Page.SendAppearing();
            };
            navigationPage.Popped += (s, e) =>
            {
                e.Page.SendDisappearing();
                navigationPage.CurrentPage?.SendAppearing();
            };
            navigationPage.PoppedToRoot += (s, e) => navigationPage.CurrentPage?.SendAppearing();
        }

        private Page TopPage()
        {
            return application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null)
            {
                return;
            }
            if (!started)
            {
                started = true;
                application.SendStart();
                application.MainPage?.SendAppearing();
            }
            else if (sleeping)
            {
                sleeping = false;
                application.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (application != null && started && !sleeping)
            {
                sleeping = true;
                application.SendSleep();
            }
        }

        public override async void OnBackPressed()
        {
            var modalPage = application?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modalPage != null)
            {
                if (!modalPage.SendBackButtonPressed())
                {
                    await application.MainPage.Navigation.PopModalAsync();
                }
                return;
            }
            if (application?.MainPage?.SendBackButtonPressed() == true)
            {
                return;
            }
            base.OnBackPressed();
        }
    }
}
