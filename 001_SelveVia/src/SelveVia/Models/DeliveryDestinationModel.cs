/*
 * Pairs a delivery location id with a name; ToString shows the name for display.
 */
namespace SelveVia.Models
{
    public class DeliveryDestinationModel
    {
        public int DeliveryLocationId { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
