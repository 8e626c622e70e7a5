/*
 * Declares an empty internal converter class with no members or base.
 */
using SelveVia.Converters;
using WaterTicket.Models;
using SelveVia.DataAccess;
using SelveVia.Enums;

namespace WaterTicket.Converters
{
    class WaterTicketDeliveryLocationToStringConverter
    {
    }
}
