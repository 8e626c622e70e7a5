/*
 * Android metric reporter for the water app that overrides only the inherited application id key.
 */
using SelveVia.Forms.Droid.MetricReporting;

namespace WaterTicket.Droid.MetricReporting
{
    class WaterAndroidAppCenterMetricReporting : AndroidAppCenterMetricReporting
    {
        public override string APP_ID_KEY { get { return "APP_CENTER_APP_ID_PLACEHOLDER"; } }
    }
}
