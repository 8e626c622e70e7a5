/*
 * Classifies a Seal by its seal type and valve type, and provides a display order for seals. The
 * starting and ending checks are mirror tables: each valve has one type that starts it and one
 * that ends it. Both checks read the Seal's enum accessors, so they depend only on SealTypeId and
 * ValveTypeId. The two disagreement-comment checks work on location strings rather than on seals.
 * SealToSortIndex gives each combination a position that depends on the user role.
 */
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto;

namespace SelveVia.Models
{
    public static class SealExtensions
    {
        /// <summary>
        /// Starting pairs are Open on Sales, Drain and Drain2; Close or Existing on Production,
        /// both equalization overflow valves and Recycle; and Existing on Drain and Drain2. No pair
        /// here also passes IsSealEnding. A combination that is not listed, such as Existing on
        /// Sales, returns false from both checks.
        /// </summary>
        public static bool IsSealStarting(this Seal s)
        {
            // IsSealStarting
            if (s.SealType == SealTypes.Open && s.ValveType == ValveTypes.Sales)
                return true;
            if (s.SealType == SealTypes.Open && s.ValveType == ValveTypes.Drain)
                return true;
            if (s.SealType == SealTypes.Open && s.ValveType == ValveTypes.Drain2)
                return true;
            if (s.SealType == SealTypes.Close && s.ValveType == ValveTypes.Production)
                return true;
            if (s.SealType == SealTypes.Close && s.ValveType == ValveTypes.EqualizationOverflowLeft)
                return true;
            if (s.SealType == SealTypes.Close && s.ValveType == ValveTypes.EqualizationOverflowRight)
                return true;
            if (s.SealType == SealTypes.Close && s.ValveType == ValveTypes.Recycle)
                return true;
            if (s.SealType == SealTypes.Existing && s.ValveType == ValveTypes.Production)
                return true;
            if (s.SealType == SealTypes.Existing && s.ValveType == ValveTypes.EqualizationOverflowLeft)
                return true;
            if (s.SealType == SealTypes.Existing && s.ValveType == ValveTypes.EqualizationOverflowRight)
                return true;
            if (s.SealType == SealTypes.Existing && s.ValveType == ValveTypes.Drain)
                return true;
            if (s.SealType == SealTypes.Existing && s.ValveType == ValveTypes.Drain2)
                return true;
            if (s.SealType == SealTypes.Existing && s.ValveType == ValveTypes.Recycle)
                return true;

            return false;
        }

        /// <summary>
        /// Each pair here uses the opposite type to its starting pair: Close ends Sales, Drain and
        /// Drain2, and Open ends Production, both overflow valves and Recycle. Existing never ends
        /// a valve.
        /// </summary>
        public static bool IsSealEnding(this Seal s)
        {
            // IsSealEnding
            if (s.SealType == SealTypes.Close && s.ValveType == ValveTypes.Sales)
                return true;
            if (s.SealType == SealTypes.Close && s.ValveType == ValveTypes.Drain)
                return true;
            if (s.SealType == SealTypes.Close && s.ValveType == ValveTypes.Drain2)
                return true;
            if (s.SealType == SealTypes.Open && s.ValveType == ValveTypes.Production)
                return true;
            if (s.SealType == SealTypes.Open && s.ValveType == ValveTypes.EqualizationOverflowLeft)
                return true;
            if (s.SealType == SealTypes.Open && s.ValveType == ValveTypes.EqualizationOverflowRight)
                return true;
            if (s.SealType == SealTypes.Open && s.ValveType == ValveTypes.Recycle)
                return true;

            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match against seven location names. A null or unknown location
        /// returns false. A new list is built on every call.
        /// </summary>
        public static bool IsStartingSealsDisagreementComment(string location)
        {
            return new List<string>
            {
                "SalesValveOpenSeal",
                "ProductionValveCloseSeal",
                "ProductionValveExistingSeal",
                "EqualizingOverflowValveClosingSeal",
                "EqualizingOverflowValveExistingSeal",
                "EqualizingOverflowRightValveClosingSeal",
                "EqualizingOverflowRightValveExistingSeal"
            }.Contains(location);
        }

        /// <summary>
        /// Same exact, case-sensitive matching over four ending location names. A null location
        /// matches none of them and returns false.
        /// </summary>
        public static bool IsEndingSealsDisagreementComment(string location)
        {
            return
                location == "SalesValveCloseSeal" ||
                location == "ProductionValveOpenSeal" ||
                location == "EqualizingOverflowValveOpeningSeal" ||
                location == "EqualizingOverflowRightValveOpeningSeal";
        }

        /// <summary>
        /// Joins the role-dependent friendly valve name and the seal type's friendly name with a
        /// space. The role defaults to NotSpecified.
        /// </summary>
        public static string GetFriendlyValeSealTypeName(this Seal seal, UserRole role = UserRole.NotSpecified) => $"{seal.ValveType.GetFriendlyName(role)} {seal.SealType.GetFriendlyName()}";

        /// <summary>
        /// Walks a fixed list of (seal type, valve type) pairs for the role and returns how many
        /// pairs came before the match. The counter is incremented after each failed check, so the
        /// first pair is 0. For example, a Pumper's Close Production seal is the fourth pair and
        /// gets 3.
        /// </summary>
        public static int SealToSortIndex(this Seal seal, UserRole userRole)
        {
            var v = seal.ValveType;
            var st = seal.SealType;

            int i;

            // Pumper order groups each valve's seals together: Sales Open then Close, then
            // Existing, Close and Open for each of Production and the overflow valves, then
            // Existing on Drain, then Recycle. This gives fifteen positions, 0 to 14.
            if (userRole == UserRole.Pumper)
            {
                i = 0;
                if (st == SealTypes.Open && v == ValveTypes.Sales)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.Sales)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.Production)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.Production)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.Production)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.EqualizationOverflowLeft)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.EqualizationOverflowLeft)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.EqualizationOverflowLeft)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.EqualizationOverflowRight)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.EqualizationOverflowRight)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.EqualizationOverflowRight)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.Drain)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.Recycle)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.Recycle)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.Recycle)
                    return i;
                i++;

                // Pumper seals outside the fifteen pairs, including Open or Close on Drain and any
                // Drain2 seal, all sort after them as 1000.
                return 1000;
            }
            else
            {
                // For other roles, starting-side pairs and all Drain and Drain2 pairs come first
                // at 0 to 14. The ending seals Close Sales, Open Production, Open on each overflow
                // valve and Open Recycle follow at 15 to 19.
                i = 0;
                if (st == SealTypes.Open && v == ValveTypes.Sales)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.Production)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.Production)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.EqualizationOverflowLeft)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.EqualizationOverflowLeft)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.EqualizationOverflowRight)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.EqualizationOverflowRight)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.Recycle)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.Recycle)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.Drain)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.Drain)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.Drain)
                    return i;
                i++;
                if (st == SealTypes.Existing && v == ValveTypes.Drain2)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.Drain2)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.Drain2)
                    return i;
                i++;
                if (st == SealTypes.Close && v == ValveTypes.Sales)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.Production)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.EqualizationOverflowLeft)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.EqualizationOverflowRight)
                    return i;
                i++;
                if (st == SealTypes.Open && v == ValveTypes.Recycle)
                    return i;
                i++;

                // After the twenty failed checks the counter is 20, so unmatched seals sort last
                // as 20 for these roles rather than 1000.
                return i;
            }
        }
    }
}
