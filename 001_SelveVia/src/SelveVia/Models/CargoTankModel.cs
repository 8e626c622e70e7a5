/*
 * Offers a fixed list of three cargo tank choices with ids 1 to 3, each shown by its description.
 */
using System.Collections.Generic;

namespace SelveVia.Models
{
    public class CargoTankModel
    {
        public int Id { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Shared by all callers: GetStandardCargoTanks returns this same list each time, so the
        /// objects in it are the same instances everywhere.
        /// </summary>
        private static List<CargoTankModel> cargoTanks = new List<CargoTankModel> {
                            new CargoTankModel() { Id = 1, Description = "1 Cargo Tank" },
                            new CargoTankModel() { Id = 2, Description = "2 Cargo Tanks" },
                            new CargoTankModel() { Id = 3, Description = "3 Cargo Tanks" }
                        };

        public static IReadOnlyCollection<CargoTankModel> GetStandardCargoTanks()
            => cargoTanks;

        public override string ToString()
        {
            return Description;
        }
    }
}
