using SelveVia.Dto.Enums;

namespace SelveVia.Dto
{
    /// <summary>
    /// A freight charge of the first version: one charge type with hours and a comment.
    /// </summary>
    public class AdditionalFreightChargesDtoOld
    {
        public AdditionalFreightChargesType Type { get; set; }

        public decimal NumberOfHours { get; set; }

        public string Comments { get; set; }

        public string CapturedDateTimeUtc { get; set; }

        public string CapturedDateTimeLocal { get; set; }

        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }
    }
}
