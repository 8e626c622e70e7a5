/*
 * Describes a time zone by its geographic name and base UTC offset.
 */
using System;

namespace SelveVia.Interfaces
{
    public interface ITimeZoneInfo
    {
        string GeographicName { get; }
        TimeSpan BaseUtcOffset { get; }
    }
}
