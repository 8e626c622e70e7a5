/*
 * Describes a ticket that carries additional freight charges: its sent flag, ticket number, list
 * of charges and the user's API key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using SelveVia.Models;

namespace SelveVia.Interfaces
{
    public interface IAddFrtChargesTicket
    {
        bool IsSent { get; }
        string SelveViaTicketNumber { get; }
        List<AdditionalFreightChargesModel> AdditionalFreightCharges { get; }
        string UserApiKey { get; }
    }
}
