/*
 * Derives a three-letter time-zone abbreviation from a TimeZoneInfo, or an empty string when the
 * zone is null or nothing fits. It first looks for a name that already is three capital letters,
 * checking Id, StandardName, DaylightName and DisplayName in that order, then tries the capital
 * letters of those same names in the same order.
 */
using System;
using System.Linq;

namespace System
{
    public static class TimeZoneInfoExtensionMethods
    {
        public static string GetAbbreviation(this TimeZoneInfo tzi)
        {
            string abbreviation = String.Empty;

            if (tzi != null)
            {
                if (IsThreeLetterAbbreviation(tzi.Id))
                {
                    abbreviation = tzi.Id;
                }
                else if (IsThreeLetterAbbreviation(tzi.StandardName))
                {
                    abbreviation = tzi.StandardName;
                }
                else if (IsThreeLetterAbbreviation(tzi.DaylightName))
                {
                    abbreviation = tzi.DaylightName;
                }
                else if (IsThreeLetterAbbreviation(tzi.DisplayName))
                {
                    abbreviation = tzi.DisplayName;
                }
                else
                {
                    // Initials are tried only when no name already is an abbreviation, so a
                    // three-capital DisplayName wins over the initials of Id.
                    var potentialAbbreviation = CreateAbbreviationFromFullName(tzi.Id);
                    if (!String.IsNullOrWhiteSpace(potentialAbbreviation))
                    {
                        abbreviation = potentialAbbreviation;
                    }
                    else
                    {
                        potentialAbbreviation = CreateAbbreviationFromFullName(tzi.StandardName);
                        if (!String.IsNullOrWhiteSpace(potentialAbbreviation))
                        {
                            abbreviation = potentialAbbreviation;
                        }
                        else
                        {
                            potentialAbbreviation = CreateAbbreviationFromFullName(tzi.DaylightName);
                            if (!String.IsNullOrWhiteSpace(potentialAbbreviation))
                            {
                                abbreviation = potentialAbbreviation;
                            }
                            else
                            {
                                potentialAbbreviation = CreateAbbreviationFromFullName(tzi.DisplayName);
                                if (!String.IsNullOrWhiteSpace(potentialAbbreviation))
                                {
                                    abbreviation = potentialAbbreviation;
                                }
                            }
                        }
                    }
                }
            }

            return abbreviation;
        }

        private static string CreateAbbreviationFromFullName(string fullName)
        {
            string abbreviation = String.Empty;

            // Only ASCII A to Z count, so "Eastern Standard Time" gives "EST", while "Central
            // European Standard Time" yields four capitals and is rejected.
            var capitals = String.Concat(fullName.Where(c => c >= 'A' && c <= 'Z'));
            if (IsThreeLetterAbbreviation(capitals))
            {
                abbreviation = capitals;
            }

            return abbreviation;
        }

        private static bool IsThreeLetterAbbreviation(string possibleAbbreviation)
        {
            if (String.IsNullOrWhiteSpace(possibleAbbreviation))
            {
                return false;
            }

            bool isThreeLetters = possibleAbbreviation.Length == 3;
            // Needs exactly three characters, all A to Z; "est", "ES" and "UTC+1" all fail.
            bool isAllCapitals = possibleAbbreviation.All(c => c >= 'A' && c <= 'Z');

            return isThreeLetters && isAllCapitals;
        }
    }
}
