using SelveVia.Converters;
using SelveVia.DataAccess;
using SelveVia.Models;
using WaterTicket.Models;

namespace WaterTicket.Converters
{
    /// <summary>
    /// No members; declares only the type.
    /// </summary>
    public class WaterTicketModelToDtoConverter
    {


    }
}
