/*
 * A delivery facility: owning company when known, name, resource number and operator.
 */
namespace SelveVia.DTOs
{
    public class WaterTicketDeliveryLocationDto
    {
        public int? OwnerCompanyId { get; set; }

        public string FacilityName { get; set; }

        public string ResourceNumber { get; set; }

        public string FacilityOperator { get; set; }
    }
}
