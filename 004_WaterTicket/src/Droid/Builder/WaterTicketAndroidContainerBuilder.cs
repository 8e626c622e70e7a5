/*
 * Builds the Android dependency container for the water app. Shared water services are registered
 * first, then Android background-sync logic and a persistent notifier. A metric reporter is added
 * only if none is registered yet.
 */
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Forms.Builder.Droid;
using WaterTicket.Builders;
using WaterTicket.Droid.Notifications;
using WaterTicket.Droid.MetricReporting;
using WaterTicket.Droid.Background;

namespace WaterTicket.Droid.Builder
{
    public class WaterTicketAndroidContainerBuilder : AndroidContainerBuilder
    {
        private const bool UseOwnPathManager = false;

		/// <summary>
		/// A new array is built on every read, so a caller's changes never carry over to the next
		/// read.
		/// </summary>
		public override byte[] EncrypterEncryptionKeyBytes { get { return new byte[32]; } }

		public override byte[] EncrypterInitialVectorBytes { get { return new byte[16]; } }

		public WaterTicketAndroidContainerBuilder() : base(false, UseOwnPathManager)
        {
        }

		protected override void InitializeMetricReporting()
		{
			// A reporter registered earlier is kept. The Android default is added only when none
			// is present, and whichever one is registered is then initialized.
			if (!Container.Has<IMetricReporting>())
			{
				Container.Set<IMetricReporting>(new WaterAndroidAppCenterMetricReporting());
			}

			Container.Get<IMetricReporting>().Initialize();
		}

		protected override void SetApplicationSpecificContainers()
		{
			// Shared registrations run before the Android-specific ones.
			SharedContainerBuilderWater.SetSharedApplicationSpecificContainers();
            SetAndroidApplicationSpecificContainers();
		}

		private void SetAndroidApplicationSpecificContainers()
		{
			Container.Set<IBackgroundLogic>(new BackgroundLogicWaterAndroid());
			Container.Set<IPersistentNotifier>(new PersistentNotifierAndroidWater());
        }
    }
}
