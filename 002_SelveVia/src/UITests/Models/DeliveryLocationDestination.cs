/*
 * Names a destination with its facility operator and the CountyId it sits in.
 */
namespace SelveVia.UITests.Models
{
    public class DeliveryLocationDestination
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int CountyId { get; set; }

        public string FacilityOperator { get; set; }
    }
}
