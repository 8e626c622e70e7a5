/*
 * Holds one bill-of-lading record as plain settable properties with no behavior of its own.
 * MaterialId and CargoTankId are the only nullable ids. The class has no Entity attribute, so
 * SqlGenerator returns an empty string for its select or update and throws when generating its
 * insert.
 */
using System;

namespace SelveVia.UITests.Models
{
    public class BillOfLadings
    {
        public int BillOfLadingId { get; set; }

        public int EntityId { get; set; }

        public int TransactionTypeId { get; set; }

        public int? MaterialId { get; set; }

        public int? CargoTankId { get; set; }

        public string BOLNumber { get; set; }

        public DateTime SaveTime { get; set; }

        public string TimeOffset { get; set; }

        public string SelveViaBOL { get; set; }

        public DateTime SubmitTime { get; set; }

        public int UserId { get; set; }

        public string LeaseInfoCache { get; set; }

        public string CalcInfoCache { get; set; }

        public string BOLCache { get; set; }

        public int ProducerId { get; set; }

        public int MarketerId { get; set; }

        public int TruckerId { get; set; }

        public string OtherMaterialDescription { get; set; }
    }
}
