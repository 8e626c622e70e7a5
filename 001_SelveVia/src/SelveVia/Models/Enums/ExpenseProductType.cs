/*
 * Numbers expense product kinds with fixed values from 0 (Unspecified) to 15 and no gaps.
 */
using System;

namespace SelveVia.Models.Enums
{
    /// <summary>
    /// Because the type is marked Obsolete, every use produces a warning at build time, and an
    /// integer outside 0 to 15 still casts to it but matches no named member.
    /// </summary>
    [Obsolete("We should get rid of this enumeration because relying on it can cause mobile apps to crash when a new product type is introduced")]
    public enum ExpenseProductType
    {
        Unspecified = 0,
        ProductionWater = 1,
        Sludge = 2,
        OilCondensate = 3,
        FlowBackWater = 4,
        FreshWater = 5,
        FracWater = 6,
        WasteWater = 7,
        SlopWater = 8,
        OilBasedMud = 9,
        OilBasedMudCuttings = 10,
        HotOil = 11,
        NoProductServiceWork = 12,
        TreatedFreshWater = 13,
        DrillingMud = 14,
        BrineWater = 15,
    }
}
