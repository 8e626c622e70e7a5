/*
 * Defines a material record and a fixed in-memory catalog of sixteen hazardous materials, each
 * with a UN number and description. Two materials are equal, and hash alike, when their MaterialId
 * matches, so sets and dictionaries merge entries by id alone. Ordering gives a sort key: catalog
 * ids map through a hard-coded switch, and any other id falls back to DataBaseOrdering.
 * GetStandardMaterials hands every caller the same shared catalog list.
 */
using System;
using System.Collections.Generic;

namespace SelveVia.Models
{
    public class Material : IEquatable<Material>
    {
        /// <summary>
        /// Value 4 has no entry in the static catalog and no case in the Ordering switch, so a
        /// material with this id sorts by its DataBaseOrdering.
        /// </summary>
        public const int OtherMaterialId = 4;

        public int MaterialId { get; set; }
        public string MaterialDesc { get; set; }
        public string UnNumber { get; set; }
        public bool IsLiquidPetroleumGas { get; set; }
        public bool CanBeHauledOnExpenseTicket { get; set; }

        /// <summary>
        /// Defaults to 0, so in an ascending sort a material that is not in the Ordering switch and
        /// never had this set comes before every catalog entry, whose keys run from 1 to 16.
        /// </summary>
        public int DataBaseOrdering { get; set; } = 0;

        public int Ordering
        {
            get
            {
                // Each case returns the same value that the matching catalog entry sets in
                // DataBaseOrdering, so a catalog id keeps its key even if DataBaseOrdering is
                // later overwritten: id 22 stays 1 whatever value is loaded.
                switch (MaterialId)
                {
                    //Crude Oil
                    case 6:
                        return 2;
                    case 7:
                        return 3;
                    case 8:
                        return 4;
                    case 9:
                        return 5;
                    case 10:
                        return 6;
                    case 12:
                        return 7;
                    case 13:
                        return 8;

                    //LPGs
                    case 14:
                        return 9;
                    case 15:
                        return 10;
                    case 16:
                        return 11;
                    case 17:
                        return 12;
                    case 18:
                        return 13;
                    case 19:
                        return 14;
                    case 20:
                        return 15;
                    case 21:
                        return 16;

                    // Id 22 gets key 1, so it sorts ahead of the crude oil ids even though its id
                    // is the highest.
                    case 22:
                        return 1;

                    // Ids with no case, such as 11 or OtherMaterialId, use the stored value: id 11
                    // with DataBaseOrdering 20 sorts after all catalog entries.
                    default:
                        return DataBaseOrdering;
                }
            }
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// Returns MaterialDesc unchanged, so a material created without a description gives null.
        /// </summary>
        public override string ToString()
        {
            return MaterialDesc;
        }

        /// <summary>
        /// Compares MaterialId only; description, UN number and flags are ignored, so an edited
        /// copy still equals the catalog entry with the same id.
        /// </summary>
        public bool Equals(Material other)
        {
            return other != null && MaterialId == other.MaterialId;
        }

        /// <summary>
        /// The as cast turns null or any non-Material object into null, for which the typed Equals
        /// returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Material);
        }

        /// <summary>
        /// Hashes the same field that Equals compares, so equal materials always land in the same
        /// hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return MaterialId.GetHashCode();
        }

        /// <summary>
        /// One list is shared by all callers, and its entries have public setters, so a change made
        /// through GetStandardMaterials is seen by every later caller. Only ids 22, 6, 7, 8 and 9
        /// set CanBeHauledOnExpenseTicket, and only ids 14 to 17 and 19 to 21 set
        /// IsLiquidPetroleumGas.
        /// </summary>
        private static List<Material> materials = new List<Material>()
        {
            new Material()
            {
                MaterialId = 22,
                MaterialDesc = $"UN3295 Hydrocarbon (NOS) Class 3, PG I",
                UnNumber = "UN3295",
                CanBeHauledOnExpenseTicket = true,
                IsActive = true,
                DataBaseOrdering = 1
            },
            new Material()
            {
                MaterialId = 6,
                MaterialDesc = $"UN1267 Petroleum Crude Oil, 3,PG I",
                UnNumber = "UN1267",
                CanBeHauledOnExpenseTicket = true,
                IsActive = true,
                DataBaseOrdering = 2
            },
            new Material()
            {
                MaterialId = 7,
                MaterialDesc = $"UN1267 Petroleum Crude Oil, 3,PG II",
                UnNumber = "UN1267",
                CanBeHauledOnExpenseTicket = true,
                IsActive = true,
                DataBaseOrdering = 3
            },
            new Material()
            {
                MaterialId = 8,
                MaterialDesc = $"UN1267 Petroleum Crude Oil, 3,PG III",
                UnNumber = "UN1267",
                CanBeHauledOnExpenseTicket = true,
                IsActive = true,
                DataBaseOrdering = 4

            },
            new Material()
            {
                MaterialId = 9,
                MaterialDesc = $"UN1203 (Condensate) Gasoline, 3,PG III",
                UnNumber = "UN1203",
                CanBeHauledOnExpenseTicket = true,
                IsActive = true,
                DataBaseOrdering = 5
            },
            new Material()
            {
                MaterialId = 10,
                MaterialDesc =$"UN3494 Petroleum Sour Crude Oil, Flammable,Toxic 3,PG I",
                UnNumber = "UN3494",
                IsActive= true,
                DataBaseOrdering = 6
            },
            new Material()
            {
                MaterialId = 12,
                MaterialDesc = $"UN1267 Petroleum Crude Oil, 3,PG II,Black Wax",
                UnNumber = "UN1267",
                IsActive= true,
                DataBaseOrdering = 7
            },
            new Material()
            {
                MaterialId = 13,
                MaterialDesc = $"UN1267 Petroleum Crude Oil, 3,PG II,Yellow Wax",
                UnNumber = "UN1267",
                IsActive= true,
                DataBaseOrdering = 8
            },
            new Material()
            {
                MaterialId = 14,
                MaterialDesc =$"UN1075 Petroleum Gases, Liquefied - Propane, 2.1 Non-Corrosive",
                UnNumber = "UN1075",
                IsLiquidPetroleumGas = true,
                IsActive= true,
                DataBaseOrdering = 9
            },
            new Material()
            {
                MaterialId = 15,
                MaterialDesc =$"UN1075 Petroleum Gases, Liquefied - Butane, 2.1 Non-Corrosive",
                UnNumber = "UN1075",
                IsLiquidPetroleumGas = true,
                IsActive= true,
                DataBaseOrdering = 10
            },
            new Material()
            {
                MaterialId = 16,
                MaterialDesc =$"UN1075 Petroleum Gases, Liquefied - Mix, 2.1 Non-Corrosive",
                UnNumber = "UN1075",
                IsLiquidPetroleumGas = true,
                IsActive= true,
                DataBaseOrdering = 11
            },
            new Material()
            {
                MaterialId = 17,
                MaterialDesc =$"UN1203 Natural Gasoline, 3 Non-Corrosive",
                UnNumber = "UN1203",
                IsLiquidPetroleumGas = true,
                IsActive= true,
                DataBaseOrdering = 12
            },
            new Material()
            {
                MaterialId = 18,
                MaterialDesc =$"UN3295 Hydrocarbon (Not Otherwise Specified), 3 Non-Corrosive",
                UnNumber = "UN3295",
                IsLiquidPetroleumGas = false,
                IsActive= true,
                DataBaseOrdering = 13
            },
            new Material()
            {
                MaterialId = 19,
                MaterialDesc =$"UN1978 Propane, 2.1 Non-Corrosive",
                UnNumber = "UN1978",
                IsLiquidPetroleumGas = true,
                IsActive= true,
                DataBaseOrdering = 14
            },
            new Material()
            {
                MaterialId = 20,
                MaterialDesc =$"UN1011 Butane, 2.1 Non-Corrosive",
                UnNumber = "UN1011",
                IsLiquidPetroleumGas = true,
                IsActive= true,
                DataBaseOrdering = 15
            },
            new Material()
            {
                MaterialId = 21,
                MaterialDesc =$"UN1969 Iso-Butane, 2.1 Non-Corrosive",
                UnNumber = "UN1969",
                IsLiquidPetroleumGas = true,
                IsActive= true,
                DataBaseOrdering = 16
            }

        };

        /// <summary>
        /// Returns the static list itself, typed as read-only, rather than a copy.
        /// </summary>
        public static IReadOnlyCollection<Material> GetStandardMaterials()
        {
            return materials;
        }
    }
}
