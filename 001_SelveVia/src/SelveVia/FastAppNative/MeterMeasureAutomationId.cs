/*
 * String constants for meter measurement fields. MeterMeasureFieldTitle holds the display titles
 * shown beside each reading. MeterMeasureAutomationId holds automation identifiers that each start
 * with "ID_". Most fields use the same member name in both classes, so a title and its identifier
 * can be picked together. Gross and net are the exception: they map to GrossVolume and NetVolume.
 * Because these are const, their values are compiled into every caller, so a change needs those
 * callers rebuilt.
 */
namespace SelveVia.FastAppNative {
	public class MeterMeasureFieldTitle {
		public const string MeterName = "Meter Name";
		public const string MeterId = "Meter ID";
		public const string Net = "Net";
		public const string Gross = "Gross";
		public const string MeterTransactionNum = "Meter Transaction #";
		public const string OpeningMeterReading = "Opening Meter Reading";
		public const string ClosingMeterReading = "Closing Meter Reading";
		public const string ObsGravity = "Obs Gravity";
		public const string CorrectedGravity = "Corrected Gravity";
		public const string SpecificGravity = "Specific Gravity";
		public const string ObsTemperature = "Obs Temp";
		public const string AverageTemperature = "Average Temperature";
		/// <summary>
		/// There is a long and a short average temperature title; only the single identifier
		/// AvgTemperature pairs with them.
		/// </summary>
		public const string AverageTemp = "Average Temp";
		public const string BSW = "BSW";
		public const string MeterFactor = "Meter Factor";
		public const string GrossBarrels = "Gross Barrels";
		public const string GrossGallons = "Gross Gallons";
		public const string NetBarrels = "Net Barrels";
		public const string NetGallons = "Net Gallons";
	}

	/// <summary>
	/// Meter name, meter ID and the barrel and gallon totals have titles above but no identifier
	/// here.
	/// </summary>
	public class MeterMeasureAutomationId {
		public const string MeterTransactionNum = "ID_MeterTransactionNumber";
		public const string GrossVolume = "ID_GrossVolume";
		public const string NetVolume = "ID_NetVolume";
		public const string OpeningMeterReading = "ID_OpeningMeterReading";
		public const string ClosingMeterReading = "ID_ClosingMeterReading";
		public const string ObsGravity = "ID_ObsGravity";
		public const string CorrectedGravity = "ID_CorrectedGravity";
		public const string SpecificGravity = "ID_SpecificGravity";
		public const string ObsTemperature = "ID_ObsTemperature";
		public const string AvgTemperature = "ID_AverageTemperature";
		public const string BSW = "ID_BSW";
		public const string MeterFactor = "ID_MeterFactor";
	}
}
