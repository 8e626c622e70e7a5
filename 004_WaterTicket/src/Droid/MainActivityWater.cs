/*
 * Android launcher activity for the water-ticket app. It sets the activity theme, chooses the
 * Android container builder and creates the Xamarin.Forms application, leaving the rest of the
 * activity lifecycle to AndroidFormsActivityBase.
 */
using Android.App;
using Android.Content.PM;
using SelveVia.Interfaces;
using Xamarin.Forms;
using SelveVia.Forms.ActivityBases.Droid;
using SelveVia.Forms.BackgroundService.Droid;
using WaterTicket.Droid.Builder;

namespace WaterTicket.Droid
{
    /// <summary>
    /// Under Android's rules, the listed configuration changes (screen layout, orientation,
    /// keyboard and screen size) go to the running activity instead of destroying and recreating
    /// it.
    /// </summary>
    [Activity(
        Icon = "@drawable/oil_ticket_logo", 
        MainLauncher = true, 
        ConfigurationChanges = ConfigChanges.ScreenLayout | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, 
        ScreenOrientation = ScreenOrientation.Unspecified,
        AlwaysRetainTaskState = true
    )]
    public class MainActivityWater : AndroidFormsActivityBase
    {
        protected override int AppTheme
        {
            get { return Resource.Style.MainTheme; }
        }

        protected override Xamarin.Forms.Application CreateApplication()
        {
            // The application gets the builder stored in AndroidApplicationStatus, not a fresh one
            // from CreateContainerBuilder.
            return new XamarinFormsAppWater(AndroidApplicationStatus.ContainerBuilder);
        }

        protected override IContainerBuilder CreateContainerBuilder()
        {
            return new WaterTicketAndroidContainerBuilder();
        }
    }
}
