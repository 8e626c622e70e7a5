/*
 * Broadcast receiver for the water app that is woken by device boot and by its own start-service
 * action, and that installs the water container builder into the shared Android application
 * status.
 */
using Android.App;
using Android.Content;
using Android.OS;
using SelveVia.Forms.Builder.Droid;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Forms.Droid.BackgroundService;
using WaterTicket.Droid.Builder;

namespace WaterTicket.Droid.Background
{
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new string[] { "android.intent.action.BOOT_COMPLETED" })]
    [IntentFilter(new string[] { ServiceReceiverWater.BackgroundService })]
    public class ServiceReceiverWater : ServiceReceiverBase
    {
        // The second intent filter reads this constant, so changing it changes which broadcasts
        // start this receiver.
        public const string BackgroundService = "com.selvevia.waterticket.action.START_SERVICE";

        protected override void CreateContainerBuilder()
        {
            AndroidApplicationStatus.ContainerBuilder = new WaterTicketAndroidContainerBuilder();
        }
    }
}
