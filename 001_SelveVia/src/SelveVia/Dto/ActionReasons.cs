using System.Linq;

namespace SelveVia.Dto
{
    /// <summary>
    /// Numbered 1 to 13 with no 0, so default(ActionReasons) is not a named value.
    /// </summary>
    public enum ActionReasons
    {
        /// <summary>
        /// Trailing comments give the text tied to each reason.
        /// </summary>
        OilSales = 1,//Oil 
        SkimOil = 2,//Skim 
        DrainWater = 3,//Drain 
        SealOnValveSealedIncorrectly= 4,// Seal failed to set on valve port #
        SealOnReplaceDamaged=5,//Replaced damaged seal on valve port #
        SealOnCloseValve = 6,//Closed valve port #
        SealOnOpenValve = 7,//Opened valve port #
        IsolateTank=8,//Locked out tank
        UnisolateTank=9,//Unlocked by tag
        SealOffCloseValveOther=10,//Closed Valve Port # (other)
        SealOffOpenValveOther=11,//Opened Valve Port # (other)
        SealOffRemoveDamaged=12,//Removed damaged seal from valve port #
        /// <summary>
        /// Only member without a trailing description.
        /// </summary>
        SealOffValveSealedIncorrectly=13
    }
}
