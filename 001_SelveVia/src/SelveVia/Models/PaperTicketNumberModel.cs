namespace SelveVia.Models
{
    public class PaperTicketNumberModel
    {
        /// <summary>
        /// Only one of the three ticket ids is expected to identify the owning ticket.
        /// </summary>
        public int IxleRiaId { get; set; }
        public int MeterTicketId { get; set; }
        public int WaterTicketId { get; set; }

        public string Number { get; set; }

        //indicates what paper ticket number was assigned to a ticket.
        public int RemoteKey { get; set; }

        //These will be used to identify which prefabs were sent to the
        //backend vs ones not sent
        public bool Sent { get; set; }
    }
}
