/*
 * Display titles of meter measurement fields, kept as literal text constants for UI tests. The
 * class is marked Obsolete, so each use is flagged at build time with the message above it.
 */
using System;

namespace SelveVia.UITests.TestObjects
{
    [Obsolete("Don't use this, use IxleRiaPrintBuilder.Ids instead")]
    public class MeterMeasureFieldTitle
    {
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
        /// <summary>
        /// AverageTemperature and AverageTemp are two separate titles, so a lookup must pick the
        /// one the screen actually shows.
        /// </summary>
        public const string AverageTemperature = "Average Temperature";
        public const string AverageTemp = "Average Temp";
        public const string BSW = "BSW";
        public const string MeterFactor = "Meter Factor";
        /// <summary>
        /// The barrel and gallon titles split Gross and Net by unit.
        /// </summary>
        public const string GrossBarrels = "Gross Barrels";
        public const string GrossGallons = "Gross Gallons";
        public const string NetBarrels = "Net Barrels";
        public const string NetGallons = "Net Gallons";
    }
}
