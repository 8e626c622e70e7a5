/*
 * Schedules Android background syncs by passing the water broadcast receiver type and the
 * inherited minute interval to the shared application status helper.
 */
using SelveVia.Forms.BackgroundService.Droid;
using WaterTicket.Background;

namespace WaterTicket.Droid.Background
{
    public class BackgroundLogicWaterAndroid : BackgroundLogicWater
    {
        public override void ScheduleNextBackgroundSync()
        {
            AndroidApplicationStatus.ScheduleNextBackgroundSync(typeof(ServiceReceiverWater), MinutesBetweenBackgroundSync);
        }
    }
}
