/*
 * Models a delivery ticket whose start and save times are kept as entries in RecordedTimedEvents,
 * keyed by TimedEventType, rather than in fields. The tick properties read and write those entries
 * through shared private helpers. The helpers create an entry when a non-zero time arrives and
 * remove it when null or zero arrives. After loading, PerformPostLoadLogic must run so that no
 * zero-time entries remain and each event type appears once. The ticket's time zone comes from its
 * Destination, with a default when none is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto;
using SelveVia.Models.Enums;
using SelveVia.Models.Interfaces;

namespace SelveVia.Models
{
    public class DeliveryTicketModel : ISerializableModel, IImageContainingTicket
    {
        public int RemoteKey { get; set; }

        public long CreateStartTimeUtcTicks
        {
            // Reads EventTimeUtc, the stored start time; returns 0 when no start event exists.
            get => GetTicksOrNullForEvent(TimedEventType.TicketStart) ?? 0;
            // Setting 0 removes the TicketStart entry rather than storing a zero time.
            set => SetTimeForTimedEvent(TimedEventType.TicketStart, value);
        }

        public long? SaveDateUtcTicks
        {
            get => GetTicksOrNullForEvent(TimedEventType.SaveTime);
            // Setting null or 0 removes the SaveTime entry, and the getter yields null when there
            // is no save event.
            set => SetTimeForTimedEvent(TimedEventType.SaveTime, value);
        }

        /// <summary>
        /// Unlike GetTicksOrNullForEvent, reads WhenRecordedUtc, the moment the entry was recorded,
        /// not the event's own time.
        /// </summary>
        private long? GetStartEventTicksOrNullForClientId(TimedEventType timedEventType)
        {
            var eventInformation = RecordedTimedEvents.FirstOrDefault(item => item.EventType == timedEventType);
            if (eventInformation != null)
            {
                return eventInformation.WhenRecordedUtc.Ticks;
            }
            return null;
        }

        private long? GetTicksOrNullForEvent(TimedEventType timedEventType)
        {
            var eventInformation = RecordedTimedEvents.FirstOrDefault(item => item.EventType == timedEventType);
            if (eventInformation != null)
            {
                return eventInformation.EventTimeUtc.Ticks;
            }

            return null;
        }

        /// <summary>
        /// Only the first entry of the given type is read or changed. Example: passing
        /// 637000000000000000 when there is no entry creates one whose EventTimeUtc has that tick
        /// count and UTC kind. A later 0 or null removes it.
        /// </summary>
        private void SetTimeForTimedEvent(TimedEventType timedEventType, long? utc)
        {
            var eventInformation = RecordedTimedEvents.FirstOrDefault(item => item.EventType == timedEventType);
            if ((utc != null && utc != 0) && eventInformation == null)
            {
                eventInformation = new RecordedTimedEvent();
                eventInformation.EventType = timedEventType;
                RecordedTimedEvents.Add(eventInformation);
            }

            if (eventInformation != null)
            {
                if (utc != null && utc != 0)
                {
                    eventInformation.EventTimeUtc = new DateTime(utc.Value, DateTimeKind.Utc);
                }
                else
                {
                    // Given this methods appears to want to clear, let's clear!
                    RecordedTimedEvents.Remove(eventInformation);
                }
            }
        }

        /// <summary>
        /// Falls back to TimeZoneData.DefaultTimeZoneId when there is no Destination or it has no
        /// TimeZoneId.
        /// </summary>
        public int TimeZoneId
        { 
            get { return this.Destination?.TimeZoneId ?? TimeZoneData.DefaultTimeZoneId; } 
        }

        public string LocalTimeAbbreviation { get; set; }

        public string LocalTimeDescription { get; set; }

        public long LocalTimeOffset { get; set; }

        public int ObjectId { get; set; }

        public TicketType TicketType { get; set; }

        #pragma warning disable 0618
        /// <summary>
        /// May 2020 - changed Sent to IsSent in all tickets to unify as part of RTM20 changes
        /// </summary>
        [Obsolete("Added IsSent on June 5, 2020 to unify on RTM 20")]
        public bool Sent { 
            get
            {
                return IsSent;
            } 
            set
            {
                IsSent = value;
            }
        }

        public bool IsSent { get; set; }



        public List<RecordedTimedEvent> RecordedTimedEvents { get; set; } = new List<RecordedTimedEvent>();

        public List<TicketImageModel> AssociatedImages { get; set; } = new List<TicketImageModel>();
        public decimal? TruckerLatitude { get; set; }

        public decimal? TruckerLongitude { get; set; }

        public virtual TicketDeliveryDataModel TicketDeliveryData { get; set; }

        public virtual Destination Destination { get; set; }

        public string SelveViaTicketNumber { get; set; }

        public void PerformPostLoadLogic()
        {
            RecordedTimedEvents.RemoveAll(item => item.EventTimeUtc.Ticks == 0);
            // Zero-time entries are dropped first so they cannot take a type's place during
            // deduplication. Entries are then collapsed to one per EventType, and the first-match
            // lookups above rely on that.
            RecordedTimedEvents = RecordedTimedEvents.Distinct((RecordedTimedEvent first, RecordedTimedEvent second) => first.EventType == second.EventType).ToList();
        }
    }
}
