/*
 * Describes one delivery facility: its location id, optional time zone, operator, destination
 * name, coordinates, county and whether it is metered. ToString shows the operator.
 */
namespace SelveVia.Models
{
    public class DeliveryFacilityModel
    {
        public int DeliveryLocationId { get; set; }

        public int? TimeZoneId { get; set; }

        public string FacilityOperator { get; set; }

        public string DestinationName { get; set; }

        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }

        public string CountyName { get; set; }

        public bool IsMetered { get; set; }

        public override string ToString()
        {
            return FacilityOperator;
        }
    }
}
