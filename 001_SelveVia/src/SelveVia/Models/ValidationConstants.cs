using System;
using System.Collections.Generic;

namespace SelveVia.Models
{
    /// <summary>
    /// Limits that entered ticket times must keep.
    /// </summary>
    public static class ValidationConstants
    {
        /// <summary>
        /// Times at or before this are taken as unset rather than real.
        /// </summary>
        public static readonly DateTime EarliestTicketStartDate = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// For each event type, the events it must come after and before; every one of them must
        /// lie in the past.
        /// </summary>
        public static readonly Dictionary<TimedEventType, TimedEventValidation> TimedEventValidations = new Dictionary<TimedEventType, TimedEventValidation>
        {
            { TimedEventType.TicketStart, new TimedEventValidation { NotAfter = { TimedEventType.SalesValveOff, TimedEventType.SalesValveOn, TimedEventType.SaveTime }, MustBeInPast = true } },
            { TimedEventType.SalesValveOff, new TimedEventValidation { NotBefore = { TimedEventType.TicketStart }, NotAfter = { TimedEventType.SalesValveOn }, MustBeInPast = true } },
            { TimedEventType.SalesValveOn, new TimedEventValidation { NotBefore = { TimedEventType.TicketStart, TimedEventType.SalesValveOff }, MustBeInPast = true } },
            { TimedEventType.ArrivedAtDestination, new TimedEventValidation { NotAfter = { TimedEventType.StartUnloading, TimedEventType.StopUnloading }, MustBeInPast = true } },
            { TimedEventType.StartUnloading, new TimedEventValidation { NotBefore = { TimedEventType.ArrivedAtDestination }, NotAfter = { TimedEventType.StopUnloading }, MustBeInPast = true } },
            { TimedEventType.StopUnloading, new TimedEventValidation { NotBefore = { TimedEventType.ArrivedAtDestination, TimedEventType.StartUnloading }, MustBeInPast = true } },
            { TimedEventType.ArrivedAtShop, new TimedEventValidation { NotBefore = { TimedEventType.StopUnloading }, MustBeInPast = true } },
            { TimedEventType.TruckMeterStart, new TimedEventValidation { NotAfter = { TimedEventType.TruckMeterStop }, MustBeInPast = true } },
            { TimedEventType.TruckMeterStop, new TimedEventValidation { NotBefore = { TimedEventType.TruckMeterStart }, MustBeInPast = true } },
        };
    }
}
