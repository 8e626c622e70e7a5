/*
 * Holds field labels as string constants: valves, seals and the open and close gauges.
 * TankBarcodeEntry is the one value without spaces, and its text matches its name. Changing a
 * value changes every place that uses the constant.
 */
namespace SelveVia.UITests.Shared.TextObjects
{
    public class FieldNamesAndIds
    {
        public const string SealsVolume = "Seals/Volume";
        public const string ProductionValve = "Production Valve";
        public const string LeftEqualizingOverflowValve = "Left Equalizing/Overflow Valve";
        public const string RightEqualizingOverflowValve = "Right Equalizing/Overflow Valve";
        public const string DrainValve = "Drain Valve";
        public const string RecycleValve = "Recycle Valve";
        public const string SalesLoadValve = "Sales / Load Valve";
        public const string OpenGauge = "Open Gauge";
        public const string CloseGauge = "Close Gauge";
        public const string TankBarcodeEntry = "TankBarcodeEntry";
    }
}
