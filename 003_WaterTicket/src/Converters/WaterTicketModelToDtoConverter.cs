using SelveVia.Converters;
using SelveVia.DataAccess;
using SelveVia.Models;
using WaterTicket.Models;

namespace WaterTicket.Converters
{
    /// <summary>
    /// The water app's model-to-DTO converter: the shared ModelToDtoConverter.
    /// </summary>
    public class WaterTicketModelToDtoConverter : ModelToDtoConverter
    {


    }
}
