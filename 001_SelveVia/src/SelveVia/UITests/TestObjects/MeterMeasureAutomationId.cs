// ReSharper disable InconsistentNaming
namespace SelveVia.UITests.TestObjects
{
    /// <summary>
    /// UI automation ids for meter measurement fields, each a name with the ID_ prefix. Some field
    /// names differ from their ids: MeterTransactionNum maps to ID_MeterTransactionNumber and
    /// AvgTemperature to ID_AverageTemperature.
    /// </summary>
    public class MeterMeasureAutomationId
    {
        /// <summary>
        /// The values are const, so tests can use them in attributes and switch cases.
        /// </summary>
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
