/*
 * Pairs a ticket id, sent in JSON as ObjectId, with its paper number; TicketType is left out of
 * JSON.
 */
using Newtonsoft.Json;

namespace SelveVia.Dto
{
    public class PaperTicketNumberDTO
    {
        [JsonProperty("ObjectId")]
        public int TicketId;

        [JsonIgnore]
        public int TicketType;
        public string PaperTicketNumber;
        public string DiagnosticInformation;
    }
}
