/*
 * Data holder pairing a truck type id with its description text.
 */
namespace SelveVia.UITests.Models
{
    public class TruckType
    {
        public int TruckTypeId { get; set; }
        public string Description { get; set; }
    }
}
