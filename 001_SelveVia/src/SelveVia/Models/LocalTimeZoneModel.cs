/*
 * Stores a zone's base UTC offset in ticks and its standard name, filled in from a TimeZoneInfo by
 * SetFrom.
 */
using System;

namespace SelveVia.Models
{
    public class LocalTimeZoneModel
    {
        public void SetFrom(TimeZoneInfo info)
        {
            Offset = info.BaseUtcOffset.Ticks;
            Abbreviation = info.StandardName;
            Description = " ";
        }
        public long Offset;

        public string Abbreviation = "";

        public string Description = "";
    }
}
