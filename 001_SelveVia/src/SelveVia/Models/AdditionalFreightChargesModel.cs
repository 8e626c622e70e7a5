/*
 * Records extra freight charges for a load. It holds flags for individual surcharges, hours and
 * comments for the loading, en route and unloading stages, an authorization number, location,
 * capture times and whether the charges have been sent. Version tells which layout applies, and
 * the obsolete Type, NumberOfHours and Comments belong to the older approach.
 */
using SelveVia.Dto.Enums;
using System;

namespace SelveVia.Models
{
    public class AdditionalFreightChargesModel
    {
        /// <summary>
        /// Version values. A new model starts at 0, InitialVersion, because Version defaults to
        /// zero.
        /// </summary>
        public class AdditionalFreightChargesVersion
        {
            public const int InitialVersion = 0;
            public const int DemurrageAsIndividualCharges = 1;
        }

        public int Version { get; set; }

        [Obsolete("This is the old approach of Additional Freight Charges")]
        public AdditionalFreightChargesType Type { get; set; }

        [Obsolete("This is the old approach of Additional Freight Charges")]
        public decimal NumberOfHours { get; set; }

        [Obsolete("This is the old approach of Additional Freight Charges")]
        public string Comments { get; set; }

        /// <summary>
        /// Sent has no storage of its own and reads and writes IsSent, so the two always hold the
        /// same value.
        /// </summary>
        [Obsolete("Added IsSent on June 5, 2020 to unify on RTM 20")]
        public bool Sent { get => IsSent; set => IsSent = value; }
        /// <summary>
        /// The UTC and local capture times are stored separately and are not derived from each
        /// other in this model.
        /// </summary>
        public DateTime CapturedDateTimeUtc { get; set; }

        public DateTime CapturedDateTimeLocal { get; set; }

        public bool ChainUp { get; set; }

        public bool GrindOut { get; set; }

        public bool Split { get; set; }

        public bool H2S { get; set; }

        public bool ShuttleBobTail { get; set; }

        public bool MinimumLoadCharge { get; set; }

        public bool LeaseLocationIssue { get; set; }

        public bool CreateAlert { get; set; }

        public bool PumpRequired { get; set; }

        public string AuthorizationNumber { get; set; }

        /// <summary>
        /// Both coordinates are nullable, so a charge can exist without a position.
        /// </summary>
        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        public bool HasLoadingDemurrage { get; set; }

        public string LoadingDemurrageComments { get; set; }

        public decimal LoadingDemurrageHours { get; set; }

        public bool HasEnRouteDemurrage { get; set; }

        public string EnRouteDemurrageComments { get; set; }

        public decimal EnRouteDemurrageHours { get; set; }

        public bool HasUnloadingDemurrage { get; set; }

        public string UnloadingDemurrageComments { get; set; }

        public decimal UnloadingDemurrageHours { get; set; }

        public bool IsSent { get; set; }

        /// <summary>
        /// Shows the obsolete Type followed by the local capture time.
        /// </summary>
        public override string ToString()
        {
            return $"{Type} at {CapturedDateTimeLocal}";
        }
    }
}
