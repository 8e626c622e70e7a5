using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Models.Interfaces;

namespace SelveVia.Models
{
    /// <summary>
    /// What a water ticket and its delivery tickets share: tank heights and color cuts, the
    /// entered volume, seals, the destination, images and the sent state.
    /// </summary>
    public abstract class WaterTicketModelBase : IAddFrtChargesTicket, IGaugedTicket, ISerializableModel, IImageContainingTicket
    {
        /// <summary>
        /// Identifies the ticket to the server, so a ticket sent twice is recognised as one.
        /// </summary>
        public string ClientReferenceId { get; set; } = Guid.NewGuid().ToString();

        public string SelveViaTicketNumber { get; set; }

        public bool IsSent { get; set; }

        /// <summary>
        /// The older name of IsSent; both read and write the same value, and both are stored so
        /// data saved under either name reads back.
        /// </summary>
        public bool HasBeenSent { get => IsSent; set => IsSent = value; }

        /// <summary>
        /// Server id of the PIN user who created the ticket, as text.
        /// </summary>
        public string CreatorUserId { get; set; }

        /// <summary>
        /// CreatorUserId as a number; null when it is not one.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public int? CreatorUserIdNumeric => int.TryParse(CreatorUserId, out var id) ? id : (int?)null;

        public decimal? OpeningTankHeightInches { get; set; }
        public decimal? ClosingTankHeightInches { get; set; }
        public decimal? OpeningColorCutHeightInches { get; set; }
        public decimal? ClosingColorCutHeightInches { get; set; }

        public EnterVolumeOrGaugeHeight VolumeOrHeightEntered { get; set; }

        /// <summary>
        /// Barrels the driver entered from the truck meter instead of gauging the tank.
        /// </summary>
        public decimal? TruckMeterVolume { get; set; }

        public ValidTank ValidTank { get; set; }

        public List<Seal> StartingValveSeals { get; set; } = new List<Seal>();
        public List<Seal> EndingValveSeals { get; set; } = new List<Seal>();

        /// <summary>
        /// Starting seals followed by ending seals.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public IEnumerable<Seal> Seals => StartingValveSeals.Concat(EndingValveSeals);

        [XmlIgnore, JsonIgnore]
        public IReadOnlyCollection<Seal> AllSeals => Seals.ToArray();

        public ExpenseTicketLocationType DestinationLocationType { get; set; }

        /// <summary>
        /// Manually entered destination.
        /// </summary>
        public Destination Destination { get; set; }

        public int? DestinationTankId { get; set; }

        /// <summary>
        /// ResourceNumber of the predefined delivery location.
        /// </summary>
        public string DeliveryLocationNumber { get; set; }

        public string Comments { get; set; }

        public AssetNameSnapshot AssetSnapShot { get; set; } = new AssetNameSnapshot();

        public List<AdditionalFreightChargesModel> AdditionalFreightCharges { get; set; } = new List<AdditionalFreightChargesModel>();

        public List<TicketImageModel> AssociatedImages { get; set; } = new List<TicketImageModel>();

        /// <summary>
        /// Water tickets carry no API key of their own; senders look up the creator's key.
        /// </summary>
        string IAddFrtChargesTicket.UserApiKey => null;

        /// <summary>
        /// A ticket counts as valid unless a subclass says otherwise.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public virtual bool IsValid => true;

        /// <summary>
        /// The tank whose heights the ticket holds.
        /// </summary>
        protected abstract int? GaugedTankId { get; }

        int? ITankHeightValues.TankId => GaugedTankId;

        /// <summary>
        /// The time zone of the well of the gauged tank; the default zone when there is none.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public virtual int TimeZoneId
        {
            get
            {
                var finder = Container.Get<IFinder>();
                var well = finder.GetWellByKey(finder.GetTankByKey(GaugedTankId)?.WellId);
                return well?.TimeZoneId ?? TimeZoneData.DefaultTimeZoneId;
            }
        }

        public virtual void PerformPostLoadLogic()
        {
            StartingValveSeals = StartingValveSeals ?? new List<Seal>();
            EndingValveSeals = EndingValveSeals ?? new List<Seal>();
            AdditionalFreightCharges = AdditionalFreightCharges ?? new List<AdditionalFreightChargesModel>();
            AssociatedImages = AssociatedImages ?? new List<TicketImageModel>();
        }
    }
}
