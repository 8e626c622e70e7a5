/*
 * Defines a material type with an id, a description and a UN number, plus a fixed two-entry
 * catalog holding Water (id 1) and Oil (id 2); equality and hashing use MaterialTypeId only.
 */
using System;
using System.Collections.Generic;

namespace SelveVia.Models
{
    public class MaterialType : IEquatable<MaterialType>
    {
        /// <summary>
        /// Value 4 has no entry in the two-item catalog.
        /// </summary>
        public const int OtherMaterialId = 4;

        public int MaterialTypeId { get; set; }
        public string MaterialTypeDesc { get; set; }
        public string UnNumber { get; set; }

        public override string ToString()
        {
            return MaterialTypeDesc;
        }

        /// <summary>
        /// Types with the same id are equal whatever their descriptions; a null argument gives
        /// false.
        /// </summary>
        public bool Equals(MaterialType other)
        {
            return other != null && MaterialTypeId == other.MaterialTypeId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MaterialType);
        }

        public override int GetHashCode()
        {
            return MaterialTypeId.GetHashCode();
        }

        private static List<MaterialType> materialTypes = new List<MaterialType>()
        {
            new MaterialType()
            {
                MaterialTypeId = 1,
                MaterialTypeDesc = "Water",
            },
            new MaterialType()
            {
                MaterialTypeId = 2,
                MaterialTypeDesc = "Oil"
            }
        };

        /// <summary>
        /// Returns the shared static list rather than a copy; neither entry sets UnNumber.
        /// </summary>
        public static IReadOnlyCollection<MaterialType> GetStandardMaterialTypes()
        {
            return materialTypes;
        }
    }
}
