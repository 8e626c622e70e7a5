/*
 * Describes one freight-charge stage, for a water ticket or otherwise, with six shared presets
 * covering Loading, En Route and Unloading for each kind.
 */
using System;

namespace SelveVia.UITests.TestObjects
{
	/// <summary>
	/// Describes a freight charge stage (Loading, En Route or Unloading) for either a water ticket
	/// or a ixleria.
	/// </summary>
	public class VirtualDeliveryObjectConfiguration
	{
		public string BaseTicketNumber { get; set; }
		public string FrtChargesTransportationType { get; set; }
		public bool ForWaterTicket { get; set; }
		public int Index { get; set; }

		public VirtualDeliveryObjectConfiguration()
		{
		}

		/// <summary>
		/// Each preset is one shared mutable instance, so setting BaseTicketNumber or Index on it
		/// changes it for every user. Presets leave those as null and 0.
		/// </summary>
		public static VirtualDeliveryObjectConfiguration
			LoadingForWater = new VirtualDeliveryObjectConfiguration()
			{
				FrtChargesTransportationType = "Loading",
				ForWaterTicket = true
			},
			EnRouteForWater = new VirtualDeliveryObjectConfiguration()
			{
				FrtChargesTransportationType = "En Route",
				ForWaterTicket = true
			},
			UnloadingForWater = new VirtualDeliveryObjectConfiguration()
			{
				FrtChargesTransportationType = "Unloading",
				ForWaterTicket = true
			},
			LoadingForRTM = new VirtualDeliveryObjectConfiguration()
			{
				FrtChargesTransportationType = "Loading",
				ForWaterTicket = false
			},
			EnRouteForRTM = new VirtualDeliveryObjectConfiguration()
			{
				FrtChargesTransportationType = "En Route",
				ForWaterTicket = false
			},
			UnloadingForRTM = new VirtualDeliveryObjectConfiguration()
			{
				FrtChargesTransportationType = "Unloading",
				ForWaterTicket = false
			};
	}
}
