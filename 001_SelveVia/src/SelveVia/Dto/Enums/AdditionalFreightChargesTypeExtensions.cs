/*
 * Converts the three additional freight charge types to and from display text, taking the text
 * from Strings by key. GetFriendlyString maps an enum value to its label, optionally in a forced
 * language. FromFriendlyString maps a label back by comparing it with each key's text in turn.
 */
using SelveVia.Dto.Enums;
using SelveVia.Managers;
using System;

namespace SelveVia.Dto.Enums
{
    public static class AdditionalFreightChargesTypeExtensions
    {
        /// <summary>
        /// Matches only the exact text Strings.Get returns with no forced language; any other
        /// input, null included, throws.
        /// </summary>
        public static AdditionalFreightChargesType FromFriendlyString(string friendlyString)
        {
            if (friendlyString == Strings.Get("T_Loading_FreightChargeType"))
            {
                return AdditionalFreightChargesType.Loading;
            }
            if (friendlyString == Strings.Get("T_EnRoute_FreightChargeType"))
            {
                return AdditionalFreightChargesType.EnRoute;
            }
            if (friendlyString == Strings.Get("T_Unloading_FreightChargeType"))
            {
                return AdditionalFreightChargesType.Unloading;
            }
            throw new Exception("Could not find freight charge for " + friendlyString);
        }

        public static string GetFriendlyString(this AdditionalFreightChargesType additionalFreightChargesType, int? forcedLanguage = null)
        {
            var result = "";
            switch (additionalFreightChargesType)
            {
                case AdditionalFreightChargesType.Loading:
                    result = Strings.Get("T_Loading_FreightChargeType", forcedLanguage);
                    break;
                case AdditionalFreightChargesType.EnRoute:
                    result = Strings.Get("T_EnRoute_FreightChargeType", forcedLanguage);
                    break;
                case AdditionalFreightChargesType.Unloading:
                    result = Strings.Get("T_Unloading_FreightChargeType", forcedLanguage);
                    break;
                // Unlisted values get a fixed, untranslated marker instead of an exception, unlike
                // FromFriendlyString.
                default:
                    result = "Error getting value";
                    break;
            }
            return result;
        }
    }
}
