/*
 * Carries the charge flags, authorization number, capture times, position and per-stage demurrage
 * that ModelToDtoConverter.ToDto copies from the model; the download form adds the ticket number.
 * The older form without version, flags or demurrage is AdditionalFreightChargesDtoOld.
 */
namespace SelveVia.DTOs
{
    /// <summary>
    /// Freight charges with demurrage as individual charges (version 1 and later). Times are ISO
    /// 8601.
    /// </summary>
    public class AdditionalFreightChargesDto
    {
        /// <summary>
        /// Copied unchanged from the model; this form is sent for version 1 and later.
        /// </summary>
        public int Version { get; set; }

        public string CapturedDateTimeUtc { get; set; }

        public string CapturedDateTimeLocal { get; set; }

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

        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        public bool HasLoadingDemurrage { get; set; }

        public string LoadingDemurrageComments { get; set; }

        /// <summary>
        /// Decimal hours keep fractions such as 1.5. Each stage's Has flag travels apart from its
        /// hours and comments.
        /// </summary>
        public decimal LoadingDemurrageHours { get; set; }

        public bool HasEnRouteDemurrage { get; set; }

        public string EnRouteDemurrageComments { get; set; }

        public decimal EnRouteDemurrageHours { get; set; }

        public bool HasUnloadingDemurrage { get; set; }

        public string UnloadingDemurrageComments { get; set; }

        public decimal UnloadingDemurrageHours { get; set; }
    }
}
