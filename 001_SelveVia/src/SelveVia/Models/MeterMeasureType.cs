/*
 * Holds a type description; BARRELS is 1 and GALLONS is 2.
 */
namespace SelveVia.Models
{
    public class MeterMeasureType
    {
        public const int BARRELS = 1;

        public const int GALLONS = 2;

        public string MeterMeasureTypeDesc { get; set; }
    }
}
