/*
 * One truck: its id, truck number and optional linked meter id.
 */
namespace SelveVia.Dto
{
    public class TruckDto
    {
        public int TruckId { get; set; }
        public string TruckNumber { get; set; }
        public int? MeterId { get; set; }
    }
}
