/*
 * Defines the abstract base for ticket models, which holds identifiers, company and asset ids,
 * event times, tank measures, comments and child lists that are serialized with the ticket. The
 * tick-valued time properties are views over the RecordedTimedEvents list, with one entry per
 * TimedEventType, and setting a time to 0 deletes its entry. The open and close tank measures are
 * likewise views over TankMeasures, keyed by measure type id, and the explicit interface members
 * adapt both stores to the gauging and tank-height interfaces. TimeZoneId is looked up on each
 * read through the IFinder from the container. PerformPostLoadLogic tidies the event list after
 * loading and walks down into child and delivery tickets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SelveVia.Dto.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models.Enums;
using SelveVia.Models.Interfaces;
using SelveVia.Shared;

namespace SelveVia.Models
{
	[DebuggerDisplay("SelveVia: {SelveViaTicketNumber} PrimaryKey: {MasterId}")]
	public abstract class TicketBase : IAddFrtChargesTicket, ISerializableModel, IGaugedTicket, ITankHeightValues,
		IImageContainingTicket
	{
		public override string ToString()
		{
			return $"SelveVia: {SelveViaTicketNumber} PrimaryKey: {MasterId}";
		}

		/// <summary>
		/// Kept out of XML and JSON output. PerformPostLoadLogic runs a foreach over it, so
		/// implementations must return a sequence, possibly empty, and never null.
		/// </summary>
		[XmlIgnore][JsonIgnore]
		public abstract IEnumerable<TicketBase> ChildTickets { get; }

		/// <summary>
		/// ToArray copies Seals into a new array, so later edits to the Seals list do not show up
		/// in a collection a caller already holds.
		/// </summary>
		IReadOnlyCollection<Seal> IGaugedTicket.AllSeals => Seals.ToArray();

		/// <summary>
		/// Reads TotalInches of the open measure, or null when there is none. When no open measure
		/// exists, the setter builds one holding only TotalInches, and the OpenTankMeasure setter
		/// stamps it with the open type and adds it to TankMeasures.
		/// </summary>
		decimal? ITankHeightValues.OpeningTankHeightInches
		{
			get => OpenTankMeasure?.TotalInches;
			set
			{
				if (OpenTankMeasure == null)
				{
					OpenTankMeasure = new TankMeasure { TotalInches = value };
				}
				else
				{
					OpenTankMeasure.TotalInches = value;
				}
			}
		}

		/// <summary>
		/// Same scheme as the opening height, routed through CloseTankMeasure and the close measure
		/// type.
		/// </summary>
		decimal? ITankHeightValues.ClosingTankHeightInches
		{
			get => CloseTankMeasure?.TotalInches;
			set
			{
				if (CloseTankMeasure == null)
				{
					CloseTankMeasure = new TankMeasure { TotalInches = value };
				}
				else
				{
					CloseTankMeasure.TotalInches = value;
				}
			}
		}

		decimal? ITankHeightValues.OpeningColorCutHeightInches
		{
			get => null;
			set => throw new NotImplementedException("set for OpeningColorCutHeightInches");
		}

		decimal? ITankHeightValues.ClosingColorCutHeightInches
		{
			get => null;
			set => throw new NotImplementedException("set for ClosingColorCutHeightInches");
		}

		int? ITankHeightValues.TankId => TankId;
		public string TruckMeterBarcodeDataRawJSON { get; set; }

		#region Properties

		public abstract TicketType TicketType { get; }

		public bool IsPaper { get; set; }
		public bool IsCorrection { get; set; }
		public bool IsVoid { get; set; }

		public bool IsDownloaded { get; set; }

		public int CreatorUserServerId { get; set; }

		public int? LastUpdatedByUserId { get; set; }

		public DateTime? LastUpdatedDateTimeUtc { get; set; }

		public DateTime? VoidDateTimeUtc { get; set; }

		/// <summary>
		/// Ticks of the LeaseLookUp event, or 0 when it is absent. This is the one time recorded as
		/// Manual; the others are Automatic. The mode is fixed only when the event is first
		/// created.
		/// </summary>
		public long LookUpDateTime
		{
			get => GetTicksOr0ForEvent(TimedEventType.LeaseLookUp);
			set => SetTimeForTimedEvent(TimedEventType.LeaseLookUp, value, RecordMode.Manual);
		}

		public long SaveTime
		{
			get => GetTicksOr0ForEvent(TimedEventType.SaveTime);
			set => SetTimeForTimedEvent(TimedEventType.SaveTime, value, RecordMode.Automatic);
		}

		public long SentTime
		{
			get => GetTicksOr0ForEvent(TimedEventType.SentTime);
			set => SetTimeForTimedEvent(TimedEventType.SentTime, value, RecordMode.Automatic);
		}

		public long TruckMeterStartTime
		{
			get => GetTicksOr0ForEvent(TimedEventType.TruckMeterStart);
			set => SetTimeForTimedEvent(TimedEventType.TruckMeterStart, value, RecordMode.Automatic);
		}

		public long TruckMeterStopTime
		{
			get => GetTicksOr0ForEvent(TimedEventType.TruckMeterStop);
			set => SetTimeForTimedEvent(TimedEventType.TruckMeterStop, value, RecordMode.Automatic);
		}

		/// <summary>
		/// Tank takes precedence: when TankId &gt; 0, MeterId is never consulted. Every read
		/// repeats the IFinder lookups. The result falls back to DefaultTimeZoneId (Mountain, id 3)
		/// when neither id is positive, when the tank, meter or well is not found, or when the well
		/// has no time zone.
		/// </summary>
		public int TimeZoneId
		{
			get
			{
				var timeZoneId = TimeZoneData.DefaultTimeZoneId;

				Well well = null;

				if (TankId > 0)
				{
					var tank = Container.Get<IFinder>().GetTankByKey(TankId);

					if (tank != null)
					{
						well = Container.Get<IFinder>().GetWellByKey(tank.WellId);
					}
				}
				else if (MeterId > 0)
				{
					var meter = Container.Get<IFinder>().GetMeterByKey(MeterId);

					if (meter != null)
					{
						well = Container.Get<IFinder>().GetWellByKey(meter.WellId);
					}
				}

				if (well != null)
				{
					if (well.TimeZoneId.HasValue)
					{
						timeZoneId = well.TimeZoneId.Value;
					}
				}

				return timeZoneId;
			}
		}

		public string LocalTimeAbbreviation { get; set; }

		public string LocalTimeDescription { get; set; }

		public long LocalTimeOffset { get; set; }

		/// <summary>
		/// Uses the first event of the given type. The 0 returned when none exists is the same
		/// value that SetTimeForTimedEvent treats as "remove".
		/// </summary>
		private long GetTicksOr0ForEvent(TimedEventType timedEventType)
		{
			var recordedTimedEvent =
				RecordedTimedEvents.FirstOrDefault(item => item.EventType == timedEventType);

			if (recordedTimedEvent != null)
			{
				return recordedTimedEvent.EventTimeUtc.Ticks;
			}

			return 0;
		}

		/// <summary>
		/// The utc argument is a UTC tick count. Zero removes the event, so setting SaveTime = 0
		/// and then reading it gives 0 again. A nonzero value adds the event when it is missing,
		/// using recordMode; otherwise it only updates the time and keeps the existing RecordMode.
		/// The DateTime constructor throws ArgumentOutOfRangeException for negative ticks or ticks
		/// past DateTime.MaxValue.
		/// </summary>
		private void SetTimeForTimedEvent(TimedEventType timedEventType, long utc,
			RecordMode recordMode = RecordMode.Manual)
		{
			var recordedTimedEvent = RecordedTimedEvents
				.FirstOrDefault(item => item.EventType == timedEventType);

			if (utc == 0)
			{
				if (recordedTimedEvent != null)
				{
					RecordedTimedEvents.Remove(recordedTimedEvent);
				}

				return;
			}

			if (recordedTimedEvent == null)
			{
				recordedTimedEvent = new RecordedTimedEvent
				{
					EventType = timedEventType,
					RecordMode = recordMode,
				};
				RecordedTimedEvents.Add(recordedTimedEvent);
			}

			recordedTimedEvent.EventTimeUtc = new DateTime(utc, DateTimeKind.Utc);
		}

		public int MeterId { get; set; }

		/// <summary>
		/// Pure alias: reads and writes go straight to MarketingCompanyId.
		/// </summary>
		[Obsolete("Use MarketingCompanyId")]
		public int CompanyId
		{
			get => MarketingCompanyId;
			set => MarketingCompanyId = value;
		}

		public int MarketingCompanyId { get; set; }
		public int? PrimaryTruckingCompanyId { get; set; }
		public int? HaulingCompanyId { get; set; }

		public int MasterId { get; set; }

		public string SelveViaTicketNumber { get; set; }

		string IImageContainingTicket.SelveViaTicketNumber => SelveViaTicketNumber;

		/// <summary>
		/// Null for a null, empty or whitespace number. Otherwise trailing non-digits are trimmed
		/// before parsing, so "1234AB" gives "1234" and 1234.
		/// </summary>
		public int? SelveViaTicketNumberNumeric
		{
			get
			{
				if (string.IsNullOrWhiteSpace(SelveViaTicketNumber))
				{
					return null;
				}

				var selveViaTicketNumber = SelveViaTicketNumber;

				// The Length > 1 guard keeps at least one character, so "A" stays "A" rather than
				// becoming empty.
				while (selveViaTicketNumber.Length > 1 && !char.IsDigit(selveViaTicketNumber.Last()))
				{
					selveViaTicketNumber = selveViaTicketNumber.Substring(0, selveViaTicketNumber.Length - 1);
				}

				// int.Parse throws FormatException when what remains is not an integer, for
				// example "A" or "12-3", and OverflowException when it exceeds int.MaxValue.
				return int.Parse(selveViaTicketNumber);
			}
		}

		public bool? IsValid { get; set; }
		/// <summary>
		/// A null IsValid counts as not valid for the gauging interface.
		/// </summary>
		bool IGaugedTicket.IsValid => IsValid == true;

		[Obsolete("Added IsSent on June 5, 2020 to unify on RTM 20")]
		public bool IsSent { get; set; }

		[JsonIgnore]
		[XmlIgnore]
		public TankMeasure OpenTankMeasure
		{
			// Returns the first measure of the open type, or null.
			get => TankMeasures.FirstOrDefault(item => item.TankMeasureTypeId == TankMeasure.OpenTankMeasureType);
			set
			{
				// Removes every open-type entry before adding, so at most one remains. Assigning
				// null just clears it.
				TankMeasures.RemoveAll(item => item.TankMeasureTypeId == TankMeasure.OpenTankMeasureType);
				if (value != null) value.TankMeasureTypeId = TankMeasure.OpenTankMeasureType;
				if (value != null) TankMeasures.Add(value);
			}
		}

		[JsonIgnore]
		[XmlIgnore]
		public TankMeasure CloseTankMeasure
		{
			get => TankMeasures.FirstOrDefault(item => item.TankMeasureTypeId == TankMeasure.CloseTankMeasureType);
			set
			{
				TankMeasures.RemoveAll(item => item.TankMeasureTypeId == TankMeasure.CloseTankMeasureType);
				if (value != null) value.TankMeasureTypeId = TankMeasure.CloseTankMeasureType;
				if (value != null) TankMeasures.Add(value);
			}
		}

		/// <summary>
		/// First comment of the ManualEntry type in AllComments, or null when there is none.
		/// </summary>
		public CommentModel ManualEntryComment =>
			AllComments.FirstOrDefault(item => item.CommentType == ServerCommentType.ManualEntry);

		public Comment Comment { get; set; }

		public Witness Witness { get; set; }

		[Obsolete("Use Witness")]
		public string WitnessComment
		{
			get { return Witness?.Comments; }
			set
			{
				// A null or empty value clears the whole Witness. Any other value replaces Witness
				// with a new one that holds only Comments, dropping every other field of the
				// previous Witness.
				if (value.IsNullOrEmpty())
				{
					Witness = null;
				}
				else
				{
					Witness = new Witness
					{
						Comments = value,
					};
				}
			}
		}


		public string DownloadedTicketUserFirstName { get; set; }

		public string DownloadedTicketUserLastName { get; set; }

		public int TankId { get; set; }

		public Destination Destination { get; set; }

		public PaperTicketNumberModel PaperTicketNumber { get; set; }

		/// <summary>
		/// Marked obsolete as an error, so source references fail to compile. The getter wraps the
		/// single number in a new list. The setter keeps the first element: an empty list sets
		/// PaperTicketNumber to null, and a null list leaves it unchanged.
		/// </summary>
		[Obsolete("Use PaperTicketNumber instead", true)]
		public List<PaperTicketNumberModel> PaperTicketNumbers
		{
			get
			{
				if (PaperTicketNumber != null)
				{
					return new List<PaperTicketNumberModel> { PaperTicketNumber };
				}

				return null;
			}
			set
			{
				if (value != null)
				{
					PaperTicketNumber = value.FirstOrDefault();
				}
			}
		}

		public decimal? TruckerLatitude { get; set; }

		public decimal? TruckerLongitude { get; set; }

		public string SendToWitnessEmail { get; set; }

		public int? TruckId { get; set; }
		public string ManualTruckNumber { get; set; }
		public string TrailerNumber { get; set; }

		public TicketSentStatus SentStatus { get; set; }

		public int ParentId { get; set; }

		public TicketType ParentTicketType { get; set; }

		public int? CargoTanksId { get; set; }

		public int? MaterialId { get; set; }

		public string OtherMaterialDescription { get; set; }

		public string ManualBillOfLadingNumber { get; set; }

		[Obsolete("Use SelveViaBillOfLadingNumber. This was incorrectly named 'ID' when it really means 'Number'")]
		public string SelveViaBillOfLadingId
		{
			get => SelveViaBillOfLadingNumber;
			set => SelveViaBillOfLadingNumber = value;
		}

		public string SelveViaBillOfLadingNumber { get; set; }

		/// <summary>
		/// Uses IsNullOrEmpty, so a number of only whitespace still counts as present.
		/// </summary>
		public bool HasSelveViaBOLNumber
		{
			get
			{
				return !string.IsNullOrEmpty(SelveViaBillOfLadingNumber);
			}
		}
		public int? EffectiveCrudeTypeId { get; set; }

		public string UserApiKey { get; set; }

		public string DriverFirstName { get; set; }
		public string DriverLastName { get; set; }

		public int? ManualGaugerId { get; set; }
		public string ManualGaugerName { get; set; }

		public virtual IxleRiaMeasurementMethod IxleRiaMeasurementMethod { get; set; }

		public MeterMeasure MeterMeasure { get; set; }

		public ValidTank ValidTank { get; set; }

		public string MeterTransactionNumber { get; set; }

		public PumperAcceptedStatus PumperAcceptedStatus { get; set; }

		public bool IsPumperReviewBeforeGauge { get; set; }

		public DateTime? PumperReviewDateTimeUtc { get; set; }

		public string PumperReviewLocalTimeAbbreviation { get; set; }

		public string PumperReviewLocalTimeDescription { get; set; }

		public long PumperReviewLocalTimeOffset { get; set; }

	    public string PumperFirstName { get; set; }
	    public string PumperLastName { get; set; }

		public int? ParentLoadRequestId { get; set; }
		public LoadRequestModel CachedLoadRequest { get; set; }

		public GaugerTicketModelBase CachedGaugerTicket { get; set; }

		/// <summary>
		/// Backing store for all the tick-valued time properties, which call LINQ on it directly,
		/// so it must not be null.
		/// </summary>
		public List<RecordedTimedEvent> RecordedTimedEvents { get; set; } = new List<RecordedTimedEvent>();

		public AssetNameSnapshot AssetSnapShot { get; set; } = new AssetNameSnapshot();

		[Obsolete("Use OpenTankMeasure and CloseTankMeasure instead")]
		public List<TankMeasure> TankMeasures { get; set; } = new List<TankMeasure>();

		public List<CommentModel> AllComments { get; set; } = new List<CommentModel>();

		public List<DeliveryTicketModel> DeliveryTickets { get; set; } = new List<DeliveryTicketModel>();

		public List<DeliveryComment> DeliveryComments { get; set; } = new List<DeliveryComment>();

		public List<DisagreementCommentModelShared> DisagreementComments { get; set; } = new List<DisagreementCommentModelShared>();

		public List<Seal> Seals { get; set; } = new List<Seal>();

		public List<AdditionalFreightChargesModel> AdditionalFreightCharges { get; set; } =
			new List<AdditionalFreightChargesModel>();

		public List<TicketImageModel> AssociatedImages { get; set; } = new List<TicketImageModel>();

		#endregion

		#region Helpers

		/// <summary>
		/// Dropping zero-tick entries before collapsing duplicate EventTypes means only real times
		/// take part in the de-duplication. This leaves at most one entry per type, which is what
		/// the FirstOrDefault lookups in the time getters assume.
		/// </summary>
		public void PerformPostLoadLogic()
		{
			// A null time is treated as a 0. Remove nulls that may have crept in before this fix.
			RecordedTimedEvents.RemoveAll(item => item.EventTimeUtc.Ticks == 0);

			// Remove duplicates that may have crept in before this fix.
			RecordedTimedEvents = RecordedTimedEvents.Distinct((first, second) => first.EventType == second.EventType).ToList();

			// Recurses so that nested tickets and delivery tickets get the same cleanup.
			// DeliveryTicketModel supplies its own PerformPostLoadLogic.
			foreach (var ticketBase in ChildTickets)
			{
				ticketBase.PerformPostLoadLogic();
			}

			foreach (var deliveryTicketModel in DeliveryTickets)
			{
				deliveryTicketModel.PerformPostLoadLogic();
			}
		}

		#endregion
	}
}
