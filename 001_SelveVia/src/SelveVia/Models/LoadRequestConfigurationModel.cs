/*
 * Sets how a load request form behaves. For each field, a ValueRequirement says how that field's
 * presence is treated, and a matching group of defaults holds starting values for new requests.
 * The class holds data only: applying defaults or enforcing requirements happens wherever these
 * values are read.
 */
using System;

namespace SelveVia.Models
{
    public class LoadRequestConfigurationModel
    {
        public ValueRequirement MarketerPresence { get; set; }

        public ValueRequirement CrudeTypePresence { get; set; }

        public ValueRequirement ProductTypePresence { get; set; }

        public ValueRequirement PullDatePresence { get; set; }

        public ValueRequirement PullTimePresence { get; set; }

        public ValueRequirement AvailableDatePresence { get; set; }

        public ValueRequirement AvailableTimePresence { get; set; }

        public ValueRequirement EstimatedBarrelsPresence { get; set; }

        public ValueRequirement StrapOnCallDatePresence { get; set; }

        public ValueRequirement BarrelsPerDayPresence { get; set; }

        public ValueRequirement InchesPerDayPresence { get; set; }

        public ValueRequirement TemperaturePresence { get; set; }

        public ValueRequirement TruckTypePresence { get; set; }

        public ValueRequirement WitnessedPresence { get; set; }

        public ValueRequirement CommentPresence { get; set; }

        public ValueRequirement TruckingCompanyPresence { get; set; }

        public ValueRequirement DestinationPresence { get; set; }

        public ValueRequirement WaterTicketConfigurationPresence { get; set; }

        /// <summary>
        /// The nullable ids and amounts use null to mean no default for that field.
        /// </summary>
        public int? DefaultMarketerId { get; set; }

        public int? DefaultTruckingCompanyId { get; set; }

        /// <summary>
        /// This flag and DefaultPullTime both describe the pull time default. This class does not
        /// decide which one wins when both are set.
        /// </summary>
        public bool DefaultPullTimeToCreationTime { get; set; }

        /// <summary>
        /// Pairs with DefaultAvailableTime in the same way as the pull time flag pairs with
        /// DefaultPullTime.
        /// </summary>
        public bool DefaultAvailableTimeToCreationTime { get; set; }

        public int? DefaultPullDateOffset { get; set; }

        public TimeSpan? DefaultPullTime { get; set; }

        public int? DefaultAvailableDateOffset { get; set; }

        public TimeSpan? DefaultAvailableTime { get; set; }

        public int? DefaultCrudeTypeId { get; set; }

        public decimal? DefaultEstimatedBarrels { get; set; }

        public decimal? DefaultInchesPerDay { get; set; }

        public decimal? DefaultBarrelsPerDay { get; set; }

        public decimal? DefaultTemperature { get; set; }

        public int? DefaultTruckTypeId { get; set; }

        /// <summary>
        /// Not nullable, unlike most defaults here, so an unset configuration always supplies
        /// false.
        /// </summary>
        public bool DefaultWitnessLoadValue { get; set; }

        /// <summary>
        /// A null value and an empty string are both possible; nothing here tells them apart.
        /// </summary>
        public string DefaultCommentValue { get; set; }

        public int? DefaultProductTypeId { get; set; }
    }
}
