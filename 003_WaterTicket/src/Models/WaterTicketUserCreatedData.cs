using SelveVia.Models;

namespace WaterTicket.Models
{
    /// <summary>
    /// A driver's water tickets and request logs, saved per user on the device.
    /// </summary>
    public class WaterTicketUserCreatedData : TruckerUserCreatedDataBase
    {
    }
}
