/*
 * Pairs a Truck with a Meter in one object. Build assigns both arguments as given and checks
 * neither.
 */
using SelveVia.UITests.Models;

namespace SelveVia.UITests.CombinedModels
{
    public class TruckAndMeter
    {
        public Truck Truck { get; set; }
        public Meter Meter { get; set; }

        public static TruckAndMeter Build(Truck truck, Meter meter)
        {
            return new TruckAndMeter
            {
                Truck = truck,
                Meter = meter
            };
        }
    }
}
