/*
 * Holds per-company settings for expense load order fields, keyed by CompanyId. Most fields follow
 * one pattern: an IsUnavailable flag, an IsMandatory flag, and a default such as an offset, a
 * fixed time, a value or a DefaultsToCreationTime flag. StrapOnCall has no default, and the last
 * three fields carry only the two flags. Every property except CompanyId is nullable, so each
 * setting also has a null state alongside true, false or a value.
 */
using System;
using SelveVia.UITests.Orm;

namespace SelveVia.UITests.Models
{
    [Entity]
    public class ExpenseLoadOrderConfig
    {
        /// <summary>
        /// As the key, CompanyId appears only in the generated WHERE clause and the insert's OUTPUT
        /// clause. It is left out of the INSERT and UPDATE column lists.
        /// </summary>
        [PrimaryKey]
        public int CompanyId { get; set; }

        public bool? PullDateIsUnavailable { get; set; }

        public bool? PullDateIsMandatory { get; set; }

        public int? PullDateDefaultOffset { get; set; }

        public bool? PullTimeIsUnavailable { get; set; }

        public bool? PullTimeIsMandatory { get; set; }

        /// <summary>
        /// Time-of-day default as a TimeSpan. PullTimeDefaultsToCreationTime is a separate flag, so
        /// both can be set at once, and this class does not say which one takes precedence.
        /// </summary>
        public TimeSpan? PullTimeDefaultTime { get; set; }

        public bool? PullTimeDefaultsToCreationTime { get; set; }

        public bool? AvailableDateIsUnavailable { get; set; }

        public bool? AvailableDateIsMandatory { get; set; }

        public int? AvailableDateDefaultOffset { get; set; }

        public bool? AvailableTimeIsUnavailable { get; set; }

        public bool? AvailableTimeIsMandatory { get; set; }

        public TimeSpan? AvailableTimeDefaultTime { get; set; }

        public bool? AvailableTimeDefaultsToCreationTime { get; set; }

        public bool? ProductTypeIsUnavailable { get; set; }

        public bool? ProductTypeIsMandatory { get; set; }

        public int? ProductTypeDefaultValue { get; set; }

        public bool? EstimatedBarrelsIsUnavailable { get; set; }

        public bool? EstimatedBarrelsIsMandatory { get; set; }

        public decimal? EstimatedBarrelsDefaultValue { get; set; }

        public bool? StrapOnCallIsUnavailable { get; set; }

        public bool? StrapOnCallIsMandatory { get; set; }

        public bool? InchesPerDayIsUnavailable { get; set; }

        public bool? InchesPerDayIsMandatory { get; set; }

        public decimal? InchesPerDayDefaultValue { get; set; }

        public bool? BarrelsPerDayIsUnavailable { get; set; }

        public bool? BarrelsPerDayIsMandatory { get; set; }

        public decimal? BarrelsPerDayDefaultValue { get; set; }

        public bool? CommentIsUnavailable { get; set; }

        public bool? CommentIsMandatory { get; set; }

        public string CommentDefaultValue { get; set; }

        public bool? ExpenseTicketConfigurationIsUnavailable { get; set; }

        public bool? ExpenseTicketConfigurationIsMandatory { get; set; }

        public bool? TruckingCompanyIsUnavailable { get; set; }

        public bool? TruckingCompanyIsMandatory { get; set; }

        public bool? DestinationIsUnavailable { get; set; }

        public bool? DestinationIsMandatory { get; set; }
    }
}
