/*
 * Kinds of timestamped ticket events, numbered 0 to 12 without gaps and running from TicketStart
 * to TruckMeterStop. The numbers set no required order of events.
 */
namespace SelveVia.Models
{
    public enum TimedEventType
    {
        TicketStart = 0,
        LeaseLookUp = 1,
        SalesValveOff = 2,
        SalesValveOn = 3,
        SaveTime = 4,
        SentTime = 5,
        ArrivedAtDestination = 6,
        StartUnloading = 7,
        StopUnloading = 8,
        LeaveShopOrPreviousDestination = 9,
        ArrivedAtShop = 10,
        TruckMeterStart = 11,
        TruckMeterStop = 12
    }
}
