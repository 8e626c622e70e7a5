/*
 * Adds a meter id and transaction number to the base ticket; Measure and MeteredTicketId are
 * aliases that read and write the base MeterMeasure and OilTicketId.
 */
using SelveVia.DTOs;
using System;

namespace SelveVia.Dto
{
    public class MeteredTicketDTO : OilTicketDtoBase
    {
        [Obsolete("Use MeterMeasure")]
        public MeterMeasureDTO Measure
        {
            get { return MeterMeasure; }
            set { MeterMeasure = value; }
        }

        public int MeterId { get; set; }

        public int MeteredTicketId
        {
            get { return OilTicketId; }
            set { OilTicketId = value; }
        }

        public string MeterTransactionNumber { get; set; }
    }
}
