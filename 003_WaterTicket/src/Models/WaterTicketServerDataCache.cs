using SelveVia.Models;

namespace WaterTicket.Models
{
    /// <summary>
    /// The company data the water app syncs from the server.
    /// </summary>
    public class WaterTicketServerDataCache : TruckerServerDataCache
    {
    }
}
