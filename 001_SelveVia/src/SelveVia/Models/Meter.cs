/*
 * Describes one meter through its ids, name, barcode, resource and serial numbers, and a set of
 * boolean flags saying which readings and quantities apply to it, with no logic beyond a ToString
 * that returns the name.
 */
namespace SelveVia.Models
{
    /// <summary>
    /// The debugger shows a meter as its MeterId and MeterName, e.g. ID:5 Name:North.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ID:{MeterId} Name:{MeterName}")]
    public class Meter
    {
        /// <summary>
        /// Standard 42 US gallons per oil barrel; dividing a gallon volume by it converts to
        /// barrels, e.g. 84 gallons / 42 = 2 barrels.
        /// </summary>
        public const decimal GallonsPerBarrel =  42;

        public int MeterId { get; set; }
        public int? WellId { get; set; }
        public int? DeliveryLocationId { get; set; } 
        public string MeterName { get; set; }
        /// <summary>
        /// Each Has flag is an independent bool, so a new Meter has every one of them false until
        /// it is set.
        /// </summary>
        public bool HasGrossVolume { get; set; }
        public bool HasNetVolume { get; set; }
        public bool HasOpenMeter { get; set; }
        public bool HasCloseMeter { get; set; }
        public bool HasBSW { get; set; }
        public bool HasMeterFactor { get; set; }
        public bool HasCompressionFactor { get; set; }
        public bool HasCorrectionFactor { get; set; }
        public bool HasObsGravity { get; set; }
        public bool HasActualGravity { get; set; }
        public bool HasSpecificGravity { get; set; }
        public bool HasObsTemp { get; set; }
        public bool HasAverageTemp { get; set; }
        public bool HasBarrels { get; set; }
        public bool HasGallons { get; set; }
        public bool GrindoutRequired { get; set; }
        public string Barcode { get; set; }
        public int? CalculationPlanId { get; set; }
        public decimal? ProvedMeterFactor { get; set; }
        public bool IsDisabled { get; set; }
        public bool HasMiles { get; set; }
        public bool HasTareWeight { get; set; } 
        public bool HasGrossWeight { get; set; } 
        public bool HasUnloadedWeight { get; set; } 
        public bool HasNetWeight { get; set; } 
        public bool HasBillableBarrels { get; set; } 

        public string ResourceNumber { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// Returns MeterName alone, so it returns null when no name has been set.
        /// </summary>
        public override string ToString()
        {
            return MeterName;
        }
    }
}
