/*
 * Plain data holder for a tank type: its description, increment, height and barrel count.
 */
namespace SelveVia.UITests.Models
{
    public class TankType
    {
        public int TankTypeId { get; set; }
        public string TankDescription { get; set; }
        public double Increment { get; set; }
        public int Height { get; set; }
        public int Barrels { get; set; }
    }
}
