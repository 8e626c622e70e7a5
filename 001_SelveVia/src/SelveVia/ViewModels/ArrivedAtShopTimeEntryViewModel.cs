/*
 * Collects a local date and time of day for an arrived-at-shop event and checks that the combined
 * moment is neither in the future nor earlier than the ticket's most recent timed event.
 */
using System;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class ArrivedAtShopTimeEntryViewModel : ViewModel
    {
        public DateTime DateLocal
        {
            get => Get<DateTime>();
            set => Set(value);
        }

        public TimeSpan TimeLocal
        {
            get => Get<TimeSpan>();
            set => Set(value);
        }

        /// <summary>
        /// The time of day is added to the date's midnight, so any time of day already on DateLocal
        /// is discarded.
        /// </summary>
        public DateTime CombinedDateTime => DateLocal.Date + TimeLocal;

        public RecordedTimedEvent MostRecentTimedEventOnTicket
        {
            get => Get<RecordedTimedEvent>();
            set => Set(value);
        }

        public ArrivedAtShopTimeEntryViewModel()
        {
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            // The future check compares local times. The second check converts the local value to
            // UTC to compare it with the event's UTC time, and its message shows that time in
            // local form. The rule expects MostRecentTimedEventOnTicket to be set before
            // validation runs.
            AddRule(nameof(CombinedDateTime), () =>
            {
                if(CombinedDateTime > DateTime.Now)
                {
                    return "Arrived At Shop date/time cannot be in the future.";
                }

                if(CombinedDateTime.ToUniversalTime() < MostRecentTimedEventOnTicket.EventTimeUtc)
                {
                    return $"Arrived At Shop date/time cannot be before the ticket's {MostRecentTimedEventOnTicket.EventType.ToFriendlyName()} of {MostRecentTimedEventOnTicket.EventTimeUtc.ToLocalTime():MM/dd/yyyy hh:mm tt}";
                }

                return null;
            });
        }
    }
}
