// Stand-in for Xamarin.Forms.Platform.Android.FormsApplicationActivity: the activity that hosts a
// Forms application. LoadApplication makes the application current; the activity's lifecycle
// drives the application's: the first start starts it, a stop puts it to sleep, a start after a
// stop resumes it. Back goes to the top modal page, then to the main page, and then to the activity.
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
