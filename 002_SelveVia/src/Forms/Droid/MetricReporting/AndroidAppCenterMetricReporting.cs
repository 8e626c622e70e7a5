/*
 * Starts App Center on Android with the Analytics and Crashes services under APP_ID_KEY. Push
 * notifications report as unsupported with an empty sender id unless a subclass overrides both
 * virtual properties.
 */
using System;
using SelveVia.MetricReporting;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace SelveVia.Forms.Droid.MetricReporting
{
    public abstract class AndroidAppCenterMetricReporting : BaseAppCenterMetricReporting
    {
        public virtual bool SupportsPushNotifications
        {
            get { return false; }
        }

        public virtual string SenderId
        {
            get { return ""; }
        }

        protected override void InitializeAppCenter()
        {
            Type[] analyticsAndCrashesTypes = {typeof (Analytics), typeof (Crashes)};

            AppCenter.Start(APP_ID_KEY, analyticsAndCrashesTypes);
        }
    }
}
