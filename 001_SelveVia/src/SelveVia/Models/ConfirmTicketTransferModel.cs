/*
 * Carries the ticket id, transaction type and local transfer date for confirming a ticket
 * transfer.
 */
using SelveVia.Models.Enums;
using System;

namespace SelveVia.Models
{
    public class ConfirmTicketTransferModel
    {

        public int TicketId { get; set; }

        public TransactionType TransactionTypeId { get; set; }

        public DateTime TransferDateLocal { get; set; }

    }
}
