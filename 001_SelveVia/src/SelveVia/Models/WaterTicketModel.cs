using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SelveVia.Interfaces;

namespace SelveVia.Models
{
    /// <summary>
    /// A water ticket: the load taken from a source tank, where it went, its delivery tickets,
    /// comments, freight charges and images. Child tickets (corrections and splits) hang under
    /// Children.
    /// </summary>
    [DebuggerDisplay("Water ticket {SelveViaTicketNumber} ServerKey: {ServerKey}")]
    public class WaterTicketModel : WaterTicketModelBase
    {
        /// <summary>
        /// Server entity id; null until the ticket was sent.
        /// </summary>
        public int? ServerKey { get; set; }

        public string ServerTicketNumber { get; set; }

        public long TicketSaveTimeUtcTicks { get; set; }

        public long TicketLookupTimeUtcTicks { get; set; }

        /// <summary>
        /// The device time zone when the ticket was made; Offset is in ticks.
        /// </summary>
        public TimeZoneModel TimeZoneModel { get; set; } = new TimeZoneModel();

        public int? SourceWellId { get; set; }

        public int? SourceTankId { get; set; }

        public int CreatorCompanyId { get; set; }

        public int? PrimaryTruckingCompanyId { get; set; }

        public int ExpenseTicketConfigurationId { get; set; }

        public string SelveViaLoadRequestNumber { get; set; }

        public bool IsRejected { get; set; }

        public bool IsVoid { get; set; }

        public int? ProductTypeId { get; set; }

        public int? MaterialId { get; set; }

        public string AfeLoe { get; set; }

        public int? TruckId { get; set; }

        public string TruckNumber { get; set; }

        public string TrailerNumber { get; set; }

        public TimeEntryMode TimeEntryMode { get; set; }

        /// <summary>
        /// Haul start and end, local to the well. Set together, or all four left null.
        /// </summary>
        public DateTime? StartDateLocal { get; set; }
        public TimeSpan? StartTimeLocal { get; set; }
        public DateTime? EndDateLocal { get; set; }
        public TimeSpan? EndTimeLocal { get; set; }

        /// <summary>
        /// Haul time entered as hours and minutes, in minutes.
        /// </summary>
        public int? EnteredMinutes { get; set; }

        public string WitnessComment { get; set; }

        public string SendToWitnessEmail { get; set; }

        public string ManualBillOfLadingNumber { get; set; }

        public List<PaperTicketNumberModel> PaperTicketNumbers { get; set; } = new List<PaperTicketNumberModel>();

        public PumperAcceptedStatus PumperAcceptedStatus { get; set; }

        public bool IsPumperReviewBeforeGauge { get; set; }

        public DateTime? PumperReviewDateTimeUtc { get; set; }

        public string PumperFirstName { get; set; }

        public string PumperLastName { get; set; }

        public List<RecordedTimedEvent> RecordedTimedEvents { get; set; } = new List<RecordedTimedEvent>();

        public List<DisagreementCommentModelShared> DisagreementComments { get; set; } = new List<DisagreementCommentModelShared>();

        public List<DeliveryComment> DeliveryComments { get; set; } = new List<DeliveryComment>();

        /// <summary>
        /// Comments from the server (driver, pumper, manual entry, ...).
        /// </summary>
        public List<CommentModel> DownloadedComments { get; set; } = new List<CommentModel>();

        public List<WaterDeliveryTicket> DeliveryTickets { get; set; } = new List<WaterDeliveryTicket>();

        public List<WaterTicketModel> Children { get; set; } = new List<WaterTicketModel>();

        [XmlIgnore, JsonIgnore]
        public override bool IsValid => !IsRejected;

        protected override int? GaugedTankId => SourceTankId;

        /// <summary>
        /// The time zone of the source well (or of the source tank's well).
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public override int TimeZoneId
        {
            get
            {
                var finder = Container.Get<IFinder>();
                var well = finder.GetWellByKey(SourceWellId) ?? finder.GetWellByKey(finder.GetTankByKey(SourceTankId)?.WellId);
                return well?.TimeZoneId ?? TimeZoneData.DefaultTimeZoneId;
            }
        }

        /// <summary>
        /// Run after loading: fills lists missing from older data, keeps one timed event per type
        /// with a real time, and does the same for delivery tickets and children.
        /// </summary>
        public override void PerformPostLoadLogic()
        {
            base.PerformPostLoadLogic();
            RecordedTimedEvents = (RecordedTimedEvents ?? new List<RecordedTimedEvent>())
                .Where(item => item.EventTimeUtc.Ticks != 0)
                .GroupBy(item => item.EventType)
                .Select(group => group.First())
                .ToList();
            PaperTicketNumbers = PaperTicketNumbers ?? new List<PaperTicketNumberModel>();
            DisagreementComments = DisagreementComments ?? new List<DisagreementCommentModelShared>();
            DeliveryComments = DeliveryComments ?? new List<DeliveryComment>();
            DownloadedComments = DownloadedComments ?? new List<CommentModel>();
            DeliveryTickets = DeliveryTickets ?? new List<WaterDeliveryTicket>();
            Children = Children ?? new List<WaterTicketModel>();
            TimeZoneModel = TimeZoneModel ?? new TimeZoneModel();

            foreach (var deliveryTicket in DeliveryTickets)
            {
                deliveryTicket.PerformPostLoadLogic();
            }

            foreach (var child in Children)
            {
                child.PerformPostLoadLogic();
            }
        }

        public override string ToString()
        {
            return $"Water ticket {SelveViaTicketNumber} ServerKey: {ServerKey}";
        }
    }
}
