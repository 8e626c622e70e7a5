/*
 * Converts DateTime values to and from round-trip ISO 8601 strings and formats UTC or local times
 * for display with a time-zone abbreviation. Zone work goes through TimeAndPlaceLogic with an
 * integer zone id; the DateTime overloads cast to DateTime? and call the nullable versions, which
 * return an empty string for no value.
 */
using SelveVia.Date;
using System.Globalization;

namespace System
{
    public static class DateTimeExtensionMethods
    {
        public static string ToIso8601(this DateTime datetime)
        {
            // "o" is the round-trip format, keeping fractional ticks and the Kind marker, such as
            // a trailing Z for UTC.
            return datetime.ToString("o");
        }

        public static string ToIso8601(this DateTime? datetime)
        {
            return datetime?.ToString("o");
        }

        public static DateTime? FromIso8601Nullable(this string iso8601Datetime)
        {
            if (String.IsNullOrEmpty(iso8601Datetime))
            {
                return null;
            }

            // Null and empty give null here; any other text that fails to parse still throws from
            // FromIso8601.
            return FromIso8601(iso8601Datetime);
        }

        public static DateTime FromIso8601(this string iso8601Datetime)
        {
            if (String.IsNullOrEmpty(iso8601Datetime))
            {
                throw new ArgumentNullException(nameof(iso8601Datetime), "Non-null or empty string is necessary for converting to DateTime from ISO 8601 string");
            }

            try
            {
                // RoundtripKind keeps the Kind the string carries, so a trailing Z comes back as
                // DateTimeKind.Utc rather than shifted to local time.
                return DateTime.Parse(iso8601Datetime, null, DateTimeStyles.RoundtripKind);
            }
            catch (Exception ex)
            {
                // Parse failures are rethrown as ArgumentException carrying the input text, with
                // the original exception inside.
                throw new ArgumentException("Could not parse string: " + iso8601Datetime, ex);
            }
        }

        public static DateTime UtcToLocal(this DateTime utcDateTime, int localTimeZoneId)
        {
            return TimeAndPlaceLogic.UtcToLocalDateTime(utcDateTime, localTimeZoneId);
        }

        public static string UtcToLocalDisplayString(this DateTime utcDateTime, int localTimeZoneId, bool onlyTime = false)
        {
            return UtcToLocalDisplayString((DateTime?)utcDateTime, localTimeZoneId, onlyTime);
        }

        public static string UtcToLocalDisplayString(this DateTime? utcDateTime, int localTimeZoneId, bool onlyTime = false)
        {
            if (!utcDateTime.HasValue)
            {
                return String.Empty;
            }
            string tzAbbrev = TimeAndPlaceLogic.GetTimeZoneAbbreviation(localTimeZoneId);
            var localDateTime = TimeAndPlaceLogic.UtcToLocalDateTime(utcDateTime.Value, localTimeZoneId);

            if (onlyTime)
            {
                // "t" is the culture's short time and "g" its short date plus short time; the
                // abbreviation follows after a space.
                return localDateTime.ToString("t") + " " + tzAbbrev;
            }
            else
            {
                return localDateTime.ToString("g") + " " + tzAbbrev;
            }
        }
        
        public static string LocalToLocalDisplayString(this DateTime dateTimeLocal, int localTimeZoneId, bool onlyTime = false)
        {
            return LocalToLocalDisplayString((DateTime?)dateTimeLocal, localTimeZoneId, onlyTime);
        }

        public static string LocalToLocalDisplayString(this DateTime? dateTimeLocal, int localTimeZoneId, bool onlyTime = false)
        {
            if (!dateTimeLocal.HasValue)
            {
                return String.Empty;
            }
            // Unlike the UTC version, the value is formatted as given; the zone id only chooses
            // the abbreviation.
            string tzAbbrev = TimeAndPlaceLogic.GetTimeZoneAbbreviation(localTimeZoneId);
            if (onlyTime)
            {
                return dateTimeLocal.Value.ToString("t") + " " + tzAbbrev;
            }
            else
            {
                return dateTimeLocal.Value.ToString("g") + " " + tzAbbrev;
            }
        }
    }
}
