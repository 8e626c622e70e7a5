/*
 * One tank as synced from the server: its well, tank type, value, producer id, water flag,
 * increment denominator and resource numbers.
 */
namespace SelveVia.Dto {
    public class TankDTO {
        public int TankId { get; set; }
        public int WellId { get; set; }
        public int TankTypeId { get; set; }
        public string TankValue { get; set; }
        public string ProducerId { get; set; }
        public bool IsWater { get; set; }
        public int IncrementDenominator { get; set; }
        public string AfeLoe { get; set; }
        public string ResourceNumber { get; set; }
    }
}
