/*
 * Gives the display label for a seal type, taken from Strings by key, optionally for a forced
 * language index.
 */
using SelveVia.Managers;
using System;

namespace SelveVia.Dto
{
    public static class SealTypeExtensions
    {
        public static string GetFriendlyName(this SealTypes seal, int? forcedLanguageIndex = null)
        {
            switch (seal)
            {
                case SealTypes.Close:
                    return Strings.Get("T_ClosingSeal", forcedLanguageIndex);
                case SealTypes.Existing:
                    return Strings.Get("T_ExistingSeal", forcedLanguageIndex);
                case SealTypes.Open:
                    return Strings.Get("T_OpeningSeal", forcedLanguageIndex);
            }
            // Any seal type other than Close, Existing and Open throws instead of returning a
            // label.
            throw new NotImplementedException("Seal type not implemented: " + seal);
        }
    }
}
