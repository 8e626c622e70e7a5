/*
 * Describes a delivery location by company and destination ids. Coordinates and the virtual
 * facility link are nullable and may be absent, while RailCarNumberRequired defaults to false.
 */
namespace SelveVia.UITests.Models
{
    public class DeliveryLocation
    {
        public int Id { get; set; }

        public int CompanyId { get; set; }

        public int DeliveryLocationDestinationId { get; set; }

        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        public string OffloadInstructions { get; set; }

        public bool RailCarNumberRequired { get; set; }

        public int? VirtualNonLeaseFacilityId { get; set; }
    }
}
