/*
 * Defines water ticket product types and a fixed table of eighteen standard ones, with ids 0 to
 * 17. Each entry carries a color cut rule, whether it may be picked on ticket creation, whether it
 * needs a material choice, and a localization key. GetStandardProductTypes hands out that table.
 * StringId falls back from a stored key to a key chosen by ProductTypeId and then to Description,
 * and HasGrindoutOnWaterTicket flags oil condensate by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelveVia.Models
{
    public class ProductType
    {
        /// <summary>
        /// Matches the id of the T_NoProductType_WaterProductType entry in productTypes.
        /// </summary>
        public const int NoProductProductType = 12;

        /// <summary>
        /// Built once when the class is first used and shared by every caller; every entry sets
        /// StringId explicitly and none sets Description, so Description is null on all of them.
        /// Only id 0 has IsSelectableOnTicketCreation false.
        /// </summary>
        static List<ProductType> productTypes
            = new List<ProductType>
            {
                new ProductType
                {
                    // Entry order follows ProductTypeId, so the item at position n has id n.
                    ProductTypeId = 0,
                    ColorCutRequirement = ColorCutRequirement.AnyNonNullValueAllowed,
                    IsSelectableOnTicketCreation = false,
                    RequiresMaterialSelection = false,
                    StringId = "T_NotSpecified_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 1,
                    ColorCutRequirement = ColorCutRequirement.AnyNonNullValueAllowed,
                    IsSelectableOnTicketCreation = true,                    
                    RequiresMaterialSelection = false,
                    StringId = "T_ProductionWater_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 2,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_Sludge_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 3,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    StringId = "T_OilCondensate_WaterProductType",
                    RequiresMaterialSelection = true
                },
                new ProductType
                {
                    ProductTypeId = 4,
                    ColorCutRequirement = ColorCutRequirement.AnyNonNullValueAllowed,
                    IsSelectableOnTicketCreation = true,                    
                    RequiresMaterialSelection = false,
                    StringId = "T_FlowBackWater_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 5,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_FreshWater_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 6,
                    ColorCutRequirement = ColorCutRequirement.AnyNonNullValueAllowed,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_FracWater_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 7,
                    ColorCutRequirement = ColorCutRequirement.AnyNonNullValueAllowed,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_WasteWater_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 8,
                    ColorCutRequirement = ColorCutRequirement.AnyNonNullValueAllowed,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_SlopWater_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 9,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = true,
                    StringId = "T_OBM_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 10,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = true,
                    StringId = "T_ObmCuttings_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 11,
                    ColorCutRequirement = ColorCutRequirement.MustBeGreaterThan0,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = true,
                    StringId = "T_HotOil_WaterProductType"
                },
                new ProductType
                {
                    ProductTypeId = 12,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_NoProductType_WaterProductType"
                },
                 new ProductType
                {
                    ProductTypeId = 13,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_TreatedFreshWater_WaterProductType"
                },
                  new ProductType
                {
                    ProductTypeId = 14,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_DrillingMud_WaterProductType"
                },
                  new ProductType
                {
                    ProductTypeId = 15,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_BrineWater_WaterProductType"
                },
                  new ProductType
                {
                    ProductTypeId = 16,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_ContainmentPitWater_WaterProductType"
                },
                  new ProductType
                {
                    ProductTypeId = 17,
                    ColorCutRequirement = ColorCutRequirement.AllowNull,
                    IsSelectableOnTicketCreation = true,
                    RequiresMaterialSelection = false,
                    StringId = "T_SaltWater_WaterProductType"
                }
            };

        /// <summary>
        /// Returns the same list object on every call, typed as a read-only collection that offers
        /// only Count and enumeration; the ProductType items in it are still mutable, so setting a
        /// property on one changes it for every later caller.
        /// </summary>
        public static IReadOnlyCollection<ProductType> GetStandardProductTypes()
        {
            return productTypes;
        }

        /// <summary>
        /// HasGrindoutOnWaterTicket compares against this id, which matches the
        /// T_OilCondensate_WaterProductType entry.
        /// </summary>
        public const int OilCondensateId = 3;

        /// <summary>
        /// Identifies the type and drives both StringId's fallback and HasGrindoutOnWaterTicket;
        /// the standard table uses 0 to 17 with no gaps or repeats.
        /// </summary>
        public int ProductTypeId { get; set; }

        /// <summary>
        /// Backing field for StringId, written only through its setter.
        /// </summary>
        string stringId;

        /// <summary>
        /// Used for localization item name.  For example HotOil translates to "T_HotOil_WaterProductType"
        /// </summary>
        public string StringId
        {
            get
            {
                // A stored key wins whenever this check passes, so the standard entries, which all
                // set StringId, return their stored key without reaching the switch.
                if (!stringId.IsNullOrEmpty()) return stringId;

                //prefix the name for the C# user
                switch (ProductTypeId)
                {
                    // The cases repeat the keys in productTypes, so an instance built with only a
                    // ProductTypeId, e.g. id 11, still gets T_HotOil_WaterProductType; a new
                    // standard type needs a case here as well as a list entry to behave the same
                    // way.
                    case 0:
                        return "T_NotSpecified_WaterProductType";
                    case 1:
                        return "T_ProductionWater_WaterProductType";
                    case 2:
                        return "T_Sludge_WaterProductType";
                    case 3:
                        return "T_OilCondensate_WaterProductType";
                    case 4:
                        return "T_FlowBackWater_WaterProductType";
                    case 5:
                        return "T_FreshWater_WaterProductType";
                    case 6:
                        return "T_FracWater_WaterProductType";
                    case 7:
                        return "T_WasteWater_WaterProductType";
                    case 8:
                        return "T_SlopWater_WaterProductType";
                    case 9:
                        return "T_OBM_WaterProductType";
                    case 10:
                        return "T_ObmCuttings_WaterProductType";
                    case 11:
                        return "T_HotOil_WaterProductType";
                    case 12:
                        return "T_NoProductType_WaterProductType";
                    case 13:
                        return "T_TreatedFreshWater_WaterProductType";
                    case 14:
                        return "T_DrillingMud_WaterProductType";
                    case 15:
                        return "T_BrineWater_WaterProductType";
                    case 16:
                        return "T_ContainmentPitWater_WaterProductType";
                    case 17:
                        return "T_SaltWater_WaterProductType";
                    // Any id outside 0 to 17, e.g. 20, returns Description, which is null unless
                    // it was set.
                    default:
                        return Description;
                }
            }

            set
            {
                // A value set here takes precedence over the id-based key on every later read.
                stringId = value;
            }
        }

        /// <summary>
        /// StringId falls back to this for ids that have no case.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The table uses three rules: AnyNonNullValueAllowed for ids 0, 1, 4, 6, 7 and 8,
        /// MustBeGreaterThan0 for id 11 only, and AllowNull for the rest.
        /// </summary>
        public ColorCutRequirement ColorCutRequirement { get; set; }

        /// <summary>
        /// If set to false, we hide this product type from the UI when user creates a ticket.
        /// </summary>
        public bool IsSelectableOnTicketCreation { get; set; }

        /// <summary>
        /// True in the standard table for ids 3, 9, 10 and 11 only.
        /// </summary>
        public bool RequiresMaterialSelection { get; set; }

        /// <summary>
        /// Decides by ProductTypeId alone, e.g. 3 gives true and 11 gives false; the other flags
        /// and the stored StringId play no part.
        /// </summary>
        public bool HasGrindoutOnWaterTicket()
        {
            switch (ProductTypeId)
            {
                // Uses the OilCondensateId constant as the case label, so changing that constant
                // moves the grindout flag to the new id.
                case OilCondensateId:
                    return true;
                default:
                    return false;
            }
        }
    }   
}
