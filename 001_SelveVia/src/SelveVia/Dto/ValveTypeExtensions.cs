/*
 * Maps valve types to localized names, categories and per-role valve lists. GetFriendlyName picks
 * a set of string keys by user role and looks the key up through Strings.Get, passing any forced
 * language index along. GetValveCategory splits valves into trucker and producer groups, and the
 * list methods are lazy iterators yielding fixed valve sequences. Any valve or role outside the
 * handled cases throws NotImplementedException rather than returning a default.
 */
using SelveVia.Managers;
using SelveVia.Models;
using System;
using System.Collections.Generic;

namespace SelveVia.Dto
{

    public static class ValveTypeExtensions
    {
        /// <summary>
        /// Since this is relatively new, records may not exist on a database that has any records on a given table
        /// </summary>
        public const bool SupportsNewValvesAfter9_0 = false;

        /// <summary>
        /// valve.GetFriendlyName() binds here rather than to the optional-parameter overload, since
        /// C# prefers the candidate that needs no defaults; it passes UserRole.NotSpecified, which
        /// lands in the trucker branch, so an unqualified call gets trucker wording.
        /// </summary>
        public static string GetFriendlyName(this ValveTypes valve)
        {
            return GetFriendlyName(valve, UserRole.NotSpecified);
        }

        /// <summary>
        /// Only Pumper and WaterTrucker get their own key sets; every other role, including
        /// NotSpecified and Gauger, falls to the trucker keys. For example Drain with Pumper looks
        /// up T_PumperDrainValveName, and with Gauger looks up T_TruckerDrainValveName.
        /// </summary>
        public static string GetFriendlyName(this ValveTypes valve, UserRole role = UserRole.NotSpecified, int? forcedLanguageIndex = null)
        {
            if (role == UserRole.Pumper)
            {
                switch (valve)
                {
                    case ValveTypes.Sales:
                        return Strings.Get("T_PumperSalesValveName", forcedLanguageIndex);
                    case ValveTypes.Drain:
                        return Strings.Get("T_PumperDrainValveName", forcedLanguageIndex);
                    case ValveTypes.Drain2:
                        return Strings.Get("T_PumperDrain2ValveName", forcedLanguageIndex);
                    case ValveTypes.Production:
                        return Strings.Get("T_PumperProductionValveName", forcedLanguageIndex);
                    case ValveTypes.EqualizationOverflowLeft:
                        return Strings.Get("T_PumperEqualizingOverflowValveName", forcedLanguageIndex); ;
                    case ValveTypes.EqualizationOverflowRight:
                        return Strings.Get("T_PumperEqualizingOverflow2ValveName", forcedLanguageIndex);
                    case ValveTypes.Recycle:
                        return Strings.Get("T_PumperRecycleValveName", forcedLanguageIndex);
                    case ValveTypes.Recycle2:
                        return Strings.Get("T_PumperRecycle2ValveName", forcedLanguageIndex);
                    default:
                        throw new NotImplementedException("Valve type not implemented: " + valve.ToString());
                }
            }
            else if (role == UserRole.WaterTrucker)
            {
                // Water truckers share the trucker keys for Sales, Production and both recycle
                // valves but have their own keys for both drains.
                switch (valve)
                {
                    case ValveTypes.Sales:
                        return Strings.Get("T_TruckerSalesValveName", forcedLanguageIndex);
                    case ValveTypes.Drain:
                        return Strings.Get("T_WaterDrainFrontLeftValveName", forcedLanguageIndex);
                    case ValveTypes.Drain2:
                        return Strings.Get("T_WaterDrainBackRightValveName", forcedLanguageIndex);
                    case ValveTypes.Production:
                        return Strings.Get("T_TruckerProductionValveName", forcedLanguageIndex);
                    case ValveTypes.EqualizationOverflowLeft:
                        return Strings.Get("T_TruckerEqualzingOverflowValveName", forcedLanguageIndex); ;
                    case ValveTypes.EqualizationOverflowRight:
                        return Strings.Get("T_TruckerEqualizingOverflow2ValveName", forcedLanguageIndex);
                    case ValveTypes.Recycle:
                        return Strings.Get("T_TruckerRecycleValveName", forcedLanguageIndex);
                    case ValveTypes.Recycle2:
                        return Strings.Get("T_TruckerRecycle2ValveName", forcedLanguageIndex);
                    default:
                        throw new NotImplementedException("Valve type not implemented: " + valve.ToString());
                }
            }
            else //Trucker
            {
                // Any valve missing from a switch throws, so adding a ValveTypes member needs a
                // case in all three branches.
                switch (valve)
                {
                    case ValveTypes.Sales:
                        return Strings.Get("T_TruckerSalesValveName", forcedLanguageIndex);
                    case ValveTypes.Drain:
                        return Strings.Get("T_TruckerDrainValveName", forcedLanguageIndex);
                    case ValveTypes.Drain2:
                        return Strings.Get("T_TruckerDrain2ValveName", forcedLanguageIndex);
                    case ValveTypes.Production:
                        return Strings.Get("T_TruckerProductionValveName", forcedLanguageIndex);
                    case ValveTypes.EqualizationOverflowLeft:
                        return Strings.Get("T_TruckerEqualzingOverflowLeftValveName", forcedLanguageIndex); ;
                    case ValveTypes.EqualizationOverflowRight:
                        return Strings.Get("T_TruckerEqualizingOverflowRightValveName", forcedLanguageIndex);
                    case ValveTypes.Recycle:
                        return Strings.Get("T_TruckerRecycleValveName", forcedLanguageIndex);
                    case ValveTypes.Recycle2:
                        return Strings.Get("T_TruckerRecycle2ValveName", forcedLanguageIndex);
                    default:
                        throw new NotImplementedException("Valve type not implemented: " + valve.ToString());
                }
            }
        }

        /// <summary>
        /// Sales and both drains are always trucker valves, and production and both equalization
        /// valves are always producer valves, whatever the role.
        /// </summary>
        public static ValveCategory GetValveCategory(this ValveTypes valve, UserRole userRole)
        {
            switch (valve)
            {
                case ValveTypes.Sales:
                case ValveTypes.Drain:
                case ValveTypes.Drain2:
                    return ValveCategory.TruckerValves;
                // userRole matters only for the two recycle valves: RecyclerTrucker gets
                // TruckerValves and any other role ProducerValves, so Recycle2 with Pumper gives
                // ProducerValves.
                case ValveTypes.Recycle:
                case ValveTypes.Recycle2:
                    if (userRole == UserRole.RecyclerTrucker)
                    {
                        return ValveCategory.TruckerValves;
                    }
                    else
                    {
                        return ValveCategory.ProducerValves;
                    }
                case ValveTypes.Production:
                case ValveTypes.EqualizationOverflowLeft:
                case ValveTypes.EqualizationOverflowRight:
                    return ValveCategory.ProducerValves;
                default:
                    throw new NotImplementedException("Need to categorize valve: " + valve.ToString());
            }
        }

        /// <summary>
        /// An iterator, so an unhandled role such as RecyclerTrucker or NotSpecified throws only
        /// when the result is first enumerated, not when this method is called.
        /// </summary>
        public static IEnumerable<ValveTypes> GetValveTypesForUser(this UserRole userRole)
        {
            switch (userRole)
            {
                // Each role yields its valves in a fixed order; RtmTrucker gets five, without the
                // recycle valves or the second drain.
                case UserRole.RtmTrucker:
                    yield return ValveTypes.Sales;
                    yield return ValveTypes.Production;
                    yield return ValveTypes.EqualizationOverflowLeft;
                    yield return ValveTypes.EqualizationOverflowRight;
                    yield return ValveTypes.Drain;
                    break;

                // Gauger differs from RtmTrucker only by leaving out EqualizationOverflowRight.
                case UserRole.Gauger:
                    yield return ValveTypes.Sales;
                    yield return ValveTypes.Production;
                    yield return ValveTypes.EqualizationOverflowLeft;
                    yield return ValveTypes.Drain;
                    break;

                // Pumper is the only role given all eight valve types.
                case UserRole.Pumper:
                    yield return ValveTypes.Sales;
                    yield return ValveTypes.Production;
                    yield return ValveTypes.EqualizationOverflowLeft;
                    yield return ValveTypes.EqualizationOverflowRight;
                    yield return ValveTypes.Recycle;
                    yield return ValveTypes.Recycle2;
                    yield return ValveTypes.Drain;
                    yield return ValveTypes.Drain2;
                    break;

                // Water truckers get both drains but no equalization or recycle valves.
                case UserRole.WaterTrucker:
                    yield return ValveTypes.Sales;
                    yield return ValveTypes.Drain;
                    yield return ValveTypes.Drain2;
                    yield return ValveTypes.Production;
                    break;

                default:
                    throw new NotImplementedException(string.Format("Need to implement valve types for user {0}", userRole));
            }
        }

        /// <summary>
        /// Yields six valves in a fixed order, leaving out Drain2 and Recycle2; it takes no role,
        /// so every user gets the same list.
        /// </summary>
        public static IEnumerable<ValveTypes> GetValveTypesForSealEvent()
        {
            yield return ValveTypes.Production;
            yield return ValveTypes.Drain;
            yield return ValveTypes.Sales;
            yield return ValveTypes.EqualizationOverflowLeft;
            yield return ValveTypes.EqualizationOverflowRight;
            yield return ValveTypes.Recycle;
        }

        /// <summary>
        /// This is in the DTO assembly just because some things are coupled on mobile that shouldn't be,
        /// this doesn't treat paper differently like other seal events (yet)
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ValveTypes> GetValveTypesForRejectedWaterTicket()
        {
            // Yields only the two drain valves, Drain first and then Drain2.
            yield return ValveTypes.Drain;
            yield return ValveTypes.Drain2;
        }
    }
}
