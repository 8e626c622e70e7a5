using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Models;

namespace SelveVia.Date
{
    /// <summary>
    /// Converts between UTC and the local time of the SelveVia time zones (TimeZoneData). The
    /// zones that use daylight saving follow the US rule: from the second Sunday of March to the
    /// first Sunday of November, both at 2:00 local time.
    /// </summary>
    public static class TimeAndPlaceLogic
    {
        private static readonly Dictionary<int, TimeZoneInfo> zones = TimeZoneData.AllTimeZones.ToDictionary(z => z.TimeZoneId, CreateTimeZoneInfo);

        private static TimeZoneInfo CreateTimeZoneInfo(TimeZoneData data)
        {
            var rules = new TimeZoneInfo.AdjustmentRule[0];
            if (data.UsesDaylightSavings)
            {
                var start = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 2, DayOfWeek.Sunday);
                var end = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 11, 1, DayOfWeek.Sunday);
                rules = new[] { TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(DateTime.MinValue.Date, DateTime.MaxValue.Date, TimeSpan.FromHours(1), start, end) };
            }
            return TimeZoneInfo.CreateCustomTimeZone(data.Abbreviation, TimeSpan.FromHours(data.StandardOffsetInHours), data.Name, data.Name, data.Name, rules);
        }

        /// <summary>
        /// An unknown id gives the default zone.
        /// </summary>
        public static TimeZoneData GetTimeZoneData(int timeZoneId)
        {
            return TimeZoneData.AllTimeZones.FirstOrDefault(z => z.TimeZoneId == timeZoneId) ?? TimeZoneData.DefaultTimeZoneData;
        }

        /// <summary>
        /// The result has Kind Unspecified; a value of Kind Local is taken as UTC all the same.
        /// </summary>
        public static DateTime UtcToLocalDateTime(this DateTime utcDateTime, int localTimeZoneId)
        {
            var zone = zones[GetTimeZoneData(localTimeZoneId).TimeZoneId];
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc), zone);
        }

        public static int GetUtcOffsetInHoursFromTimeZoneId(int timeZoneId)
        {
            return GetTimeZoneData(timeZoneId).StandardOffsetInHours;
        }

        public static string GetTimeZoneAbbreviation(int timeZoneId)
        {
            return GetTimeZoneData(timeZoneId).Abbreviation;
        }

        /// <summary>
        /// Finds the zone of a device from its abbreviation (e.g. "MST", "MT", "AZ") and its UTC
        /// offset in ticks. The offset is first taken as a standard offset; when no zone has it,
        /// it is compared with each zone's offset at utcNow (daylight saving included). Among the
        /// zones with the offset the abbreviation decides; without a match the first zone that uses
        /// daylight saving wins. No zone with the offset gives the default zone.
        /// </summary>
        public static TimeZoneData GetTimeZoneDataFromAbbreviationAndOffset(string abbreviation, long offsetTicks, DateTime utcNow)
        {
            var offset = TimeSpan.FromTicks(offsetTicks);
            var candidates = TimeZoneData.AllTimeZones.Where(z => TimeSpan.FromHours(z.StandardOffsetInHours) == offset).ToList();
            if (candidates.Count == 0)
            {
                var utc = DateTime.SpecifyKind(utcNow, DateTimeKind.Utc);
                candidates = TimeZoneData.AllTimeZones.Where(z => zones[z.TimeZoneId].GetUtcOffset(utc) == offset).ToList();
            }
            if (candidates.Count == 0)
            {
                return TimeZoneData.DefaultTimeZoneData;
            }

            var converted = TimeZoneData.ConvertAbbreviationFromLegacy(abbreviation ?? "");
            return candidates.FirstOrDefault(z => z.Abbreviation == converted)
                ?? candidates.FirstOrDefault(z => z.UsesDaylightSavings)
                ?? candidates[0];
        }
    }
}
