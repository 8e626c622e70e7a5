/*
 * Holds options for building a test record: tanks, increments, manual entries, truck, meter and
 * measurement method. IsValid and OneFourthIncriment start true.
 */
using SelveVia.UITests.Models;
using SelveVia;
using SelveVia.Models;
using Meter = SelveVia.UITests.Models.Meter;

namespace SelveVia.UITests.TestObjects
{
	/// <summary>
	/// Options for building a ixleria in tests. IsValid and OneFourthIncriment default to true.
	/// </summary>
	public class VirtualIxleRiaConfiguration
	{

		public bool AreMultipletanksNeeded { get; set; }
		public bool OneFourthIncriment { get; set; } = true;

		public bool ManualGaugerName { get; set; }
		public bool ManualDestination { get; set; }
		public bool WitnessCommentNeeded { get; set; }
		public bool IsValid { get; set; } = true;


		public int? TankId { get; set; }

		public Truck Truck { get; set; }
		/// <summary>
		/// The using alias makes Meter the UITests.Models type.
		/// </summary>
		public Meter TruckMeter { get; set; }



		public IxleRiaMeasurementMethod MeasurementMethod { get; set; }
		public bool SelectTruckWithMeterWithGrindout { get; set; } //only needed if equal to IxleRiaMeasurementMethod.UllageFlowMeter

		public VirtualIxleRiaConfiguration()
		{

		}

		/// <summary>
		/// The grindout flag is true only for UllageFlowMeter. The parameterless constructor leaves
		/// it false and the method at its default.
		/// </summary>
		public VirtualIxleRiaConfiguration(IxleRiaMeasurementMethod measurementMethod)
		{
			MeasurementMethod = measurementMethod;
			SelectTruckWithMeterWithGrindout = measurementMethod == IxleRiaMeasurementMethod.UllageFlowMeter;
		}
	}
}
