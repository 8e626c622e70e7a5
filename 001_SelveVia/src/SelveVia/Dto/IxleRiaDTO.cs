/*
 * Carries an IxleRia ticket on top of the shared base ticket fields. IxleRiaId reads and writes
 * the base OilTicketId, so both names always hold the same value, and the download subclass
 * inherits every field here.
 */
using SelveVia.DTOs;
using System.Collections.Generic;

namespace SelveVia.Dto
{
    /// <summary>
    /// This is really only used for uploading
    /// </summary>
    public class IxleRiaDTO : OilTicketDtoBase
    {
        public int? ManualGaugerId { get; set; }

        public string ManualGaugerName { get; set; }

        public bool ManualLease { get; set; }

        public int IxleRiaId { get { return OilTicketId; } set { OilTicketId = value; } }

        public int ParentTicketType { get; set; }

        public int TankId { get; set; }

        public List<TankMeasureDTO> TankMeasures { get; set; }

        public ValidTankDTO ValidTank { get; set; }

        public string TransactionNumber { get; set; }
    }
}
