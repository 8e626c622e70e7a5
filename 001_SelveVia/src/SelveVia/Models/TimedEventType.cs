using System;
using System.Linq;
using SelveVia.Managers;

namespace SelveVia.Models
{
    /// <summary>
    /// All of these can be used repeatedly to record the timeto allow calculation
    /// of total transaction time as well as detail of how long each stage took
    /// </summary>
    public enum TimedEventType
    {
        //using 1x0 to allow the number to be derived from the number of removed columns / 10
        //as well as 100 so it is of no confusion with whole indices of 10 TicketTimeEventType values: 0, 10, 20, 30....

        /// <summary>
        /// This is an internal version of the event, used to detect what version this ticket started with.
        /// </summary>
        [Obsolete("Do not use for new tickets.Leave this in so when old tickets are deserialized it will not be considered 'unknown'")]
        PreVersion5Ticket = -1,

        /// <summary>
        /// This is an internal version of the event, used to detect what version this ticket started with.
        /// </summary>
        Version5Ticket = 0,
        /// <summary>
        /// Step values keep a gap of 100, so new values can be slotted in between without
        /// renumbering the ones already stored.
        /// </summary>
        TicketStart = 100,
        LeaseLookUp = 200,
        SalesValveOff = 300,
        SalesValveOn = 400,
        SaveTime = 500,
        SentTime = 600,
        ArrivedAtDestination = 700,
        StartUnloading = 800,
        StopUnloading = 900,

        //this becomess departed.  Still need to develop this concept, but since RT5 mobile does not utilize it, leaving this in for now
        LeaveShopOrPreviousDestination = 1000,
        ArrivedAtShop = 1100,
        TruckMeterStart = 1200,
        TruckMeterStop = 1300,
        General = 1400,
    }

    public static class TimedEventExtensionMethods
    {
		/// <summary>
		/// The same event type can be recorded several times, so this only names the type and does
		/// not pick an event.
		/// </summary>
		public static string ToFriendlyName(this TimedEventType timedEventType)
        {
            switch (timedEventType)
            {
                case TimedEventType.TicketStart:
                    return Strings.Get("T_TicketStart_TimedEvent");
                case TimedEventType.LeaseLookUp:
                    return Strings.Get("T_LeaseLookup_TimedEvent");
                case TimedEventType.SalesValveOff:
                    return Strings.Get("T_SalesValveOff_TimedEvent");
                case TimedEventType.SalesValveOn:
                    return Strings.Get("T_SalesValveOn_TimedEvent");
                case TimedEventType.SaveTime:
                    return Strings.Get("T_SaveTime_TimedEvent");
                case TimedEventType.SentTime:
                    return Strings.Get("T_SentTime_TimedEvent");
                case TimedEventType.ArrivedAtDestination:
                    return Strings.Get("T_ArrivedAtDestination_TimedEvent");
                case TimedEventType.StartUnloading:
                    return Strings.Get("T_StartUnloading_TimedEvent");
                case TimedEventType.StopUnloading:
                    return Strings.Get("T_StopUnloading_TimedEvent");
                case TimedEventType.LeaveShopOrPreviousDestination:
                    return Strings.Get("T_LeaveShopPreviousDestination_TimedEvent");
                default:
                    // Version markers and any unknown value give an empty string, not a localized
                    // name.
                    return "";
            }
        }
    }
}
