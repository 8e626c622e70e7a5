namespace SelveVia.DTOs
{
    /// <summary>
    /// The wells a marketer, primary trucker and hauler share.
    /// </summary>
    public class WellAccessDto
    {
        public int? FirstPurchasingMarketerCompanyId { get; set; }

        public int? PrimaryTruckingCompanyId { get; set; }

        public int? HaulingCompanyId { get; set; }

        public int[] WellIds { get; set; } = new int[0];
    }
}
