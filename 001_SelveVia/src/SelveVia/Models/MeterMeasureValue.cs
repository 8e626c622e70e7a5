/*
 * Sets how many decimal places each kind of meter value shows, using shared static ValueDisplay
 * objects whose DecimalFormat yields a .NET numeric format string.
 */
using SelveVia.Interfaces;

namespace SelveVia.Models
{
    public class ValueDisplay
    {
        public int NumberOfDecimals { get; set; }

        /// <summary>
        /// Builds a standard numeric format, e.g. 2 decimals gives "n2", which formats 1234.5 as
        /// 1,234.50 under en-US culture; NumberOfDecimals must stay within 0 to 99 or formatting
        /// throws FormatException.
        /// </summary>
        public string DecimalFormat => "n" + NumberOfDecimals.ToString();
    }

    /// <summary>
    /// General value displays that do not rely on the Measurement System or related items
    /// </summary>
    public class GeneralValueDisplay
    {
        /// <summary>
        /// Public static and not readonly, so any code can swap this object or change its
        /// NumberOfDecimals, and the change shows everywhere it is read.
        /// </summary>
        public static ValueDisplay ObservedGravity = new ValueDisplay
        {
            NumberOfDecimals = 1
        };
    }

    public class MeterMeasureValue
    {
        /// <summary>
        /// Points at the same object as GeneralValueDisplay.ObservedGravity, so a change to its
        /// NumberOfDecimals through either name affects both.
        /// </summary>
        public static ValueDisplay ObservedGravity = GeneralValueDisplay.ObservedGravity;

        public static ValueDisplay GrossVolume = new ValueDisplay
        {
            NumberOfDecimals = 2
        };

        public static ValueDisplay NetVolume = new ValueDisplay
        {
            NumberOfDecimals = 2
        };

        public static ValueDisplay OpenReading = new ValueDisplay
        {
            NumberOfDecimals = 2
        };

        public static ValueDisplay CloseReading = new ValueDisplay
        {
            NumberOfDecimals = 2
        };

        /// <summary>
        /// BSW percent keeps 3 decimals and meter factor and specific gravity keep 4, while volumes
        /// and readings keep 2 and temperatures, weights and gravities keep 1.
        /// </summary>
        public static ValueDisplay BswPercent = new ValueDisplay
        {
            NumberOfDecimals = 3
        };

        public static ValueDisplay MeterFactor = new ValueDisplay
        {
            NumberOfDecimals = 4
        };

        public static ValueDisplay CorrectedGravity = new ValueDisplay
        {
            NumberOfDecimals = 1
        };

        public static ValueDisplay ObservedTemperature = new ValueDisplay
        {
            NumberOfDecimals = 1
        };

        public static ValueDisplay AverageTemperature = new ValueDisplay
        {
            NumberOfDecimals = 1
        };

        public static ValueDisplay SpecificGravity = new ValueDisplay
        {
            NumberOfDecimals = 4
        };

        public static ValueDisplay TareWeight = new ValueDisplay
        {
            NumberOfDecimals = 1
        };

        public static ValueDisplay GrossWeight = new ValueDisplay
        {
            NumberOfDecimals = 1
        };

        public static ValueDisplay UnloadedWeight = new ValueDisplay
        {
            NumberOfDecimals = 1
        };

        public static ValueDisplay NetWeight = new ValueDisplay
        {
            NumberOfDecimals = 1
        };

    }
}
