/*
 * Names and automation ids of the water-ticket form fields, used by the UI tests to find elements.
 */
namespace WaterTicket.UITests.TestObjects
{
    public class FieldNamesAndIds
    {
        public const string GaugeHeight = "Gauge Height";
        public const string EnterVolume = "Enter Volume";
        public const string ProductionValve = "Production Valve";
        public const string DrainValve = "Front or Left Drain Valve";
        public const string SecondDrainValve = "Back or Right Drain Valve";
        public const string SalesValve = "Sales / Load Valve";

        /// <summary>
        /// The values from here down are ids rather than labels, except the section titles
        /// Seals/Volume and the two time-entry modes.
        /// </summary>
        public const string SealOff = "SealOffEntry";
        public const string SealOffOn = "SealOnEntry";
        public const string SealOpen = "SealReopenEntry";

        public const string VolumeEntry = "Volume_Entry";

        public const string SealsVolume = "Seals/Volume";
        public const string Destination = "DestinationTextEntry";
        public const string FacilityOperator = "FacilityOperatorTextEntry";
        public const string StartandEndTime = "Start and End Time";
        public const string HoursandMinutes = "Hours and Minutes";
    }
}
