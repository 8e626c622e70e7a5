/*
 * Describes a tank type's gauge increment and size.
 */
using Newtonsoft.Json;

namespace SelveVia.Dto {
    public class TankTypeDTO {
        public string TankDescription { get; set; } = "";
        public int TankTypeId { get; set; }
        public decimal Increment { get; set; }
        /// <summary>
        /// The JSON field "Height" maps to this property.
        /// </summary>
        [JsonProperty("Height")]
        public int? HeightInFeet { get; set; }
        public int? Barrels { get; set; }

        /// <summary>
        /// Prints, for example, "Frac (0.25)".
        /// </summary>
        public override string ToString() {
            return TankDescription + " (" + Increment + ")";
        }
    }
}
