namespace SelveVia.Models
{
    /// <summary>
    /// A predefined facility a water load can be delivered to, found by its ResourceNumber.
    /// </summary>
    public class WaterTicketDeliveryLocation
    {
        public int? OwnerCompanyId { get; set; }

        public string FacilityName { get; set; }

        public string ResourceNumber { get; set; }

        public string FacilityOperator { get; set; }

        public override string ToString()
        {
            return FacilityName;
        }
    }
}
