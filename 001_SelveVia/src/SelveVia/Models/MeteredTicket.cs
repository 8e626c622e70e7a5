using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SelveVia.Models.Enums;

namespace SelveVia.Models
{
    /// <summary>
    /// A metered ticket defaults to the lease meter method, and its children are kept as metered
    /// tickets of the same type.
    /// </summary>
    public class MeteredTicket : TicketBase
    {
        public override IxleRiaMeasurementMethod IxleRiaMeasurementMethod { get; set; } = IxleRiaMeasurementMethod.LeaseMeter;
        public List<MeteredTicket> ChildMeteredTickets { get; set; } = new List<MeteredTicket>();

        public MeteredTicket() : base()
        {
        }

        //does a shallow copy of another MeteredTicket
        public MeteredTicket(MeteredTicket meteredTicket)
        {
            // Uses the runtime type of the source when this object is also of that type, so a derived
            // instance copies its extra public members too.
            var type = meteredTicket.GetType().IsInstanceOfType(this) ? meteredTicket.GetType() : typeof(MeteredTicket);

            foreach (var field in type.GetFields())
            {
                // Field values are copied as they stand, so any list or Comment object ends up
                // shared between the copy and the source.
                field.SetValue(this, field.GetValue(meteredTicket));
            }

            foreach (var property in type.GetProperties())
            {
                // Read-only properties, such as TicketType and ChildTickets, are skipped because
                // they have no setter.
                if (!property.CanWrite) continue;

                // ChildMeteredTickets is copied by reference, so adding a child to the copy also
                // adds it to the source.
                property.SetValue(this, property.GetValue(meteredTicket));
            }
        }

        public Comment TruckingCompanyComment { get; set; }
        public Comment LocationComment { get; set; }
        public Comment LoadRequestComment { get; set; }
        public Comment DriverComment { get; set; }

        //since this class is inherited from, we want to ignore the xml serialization so it won't deserialize thinking there are 2 of the same elements MasterId and MeteredTicketId
        [XmlIgnore]
        [JsonIgnore]
        public int MeteredTicketId
        {
            // This is a second name for MasterId, so setting either one changes both.
            get
            {
                return MasterId;
            }
            set
            {
                MasterId = value;
            }
        }

        [Obsolete("MeterTransactionNumber was added in RTM 10.0 in February 2018 so we can slowly move away from the TicketNumber, which is confusingly named")]
        public string TicketNumber
        {
            // Reads and writes MeterTransactionNumber, so the two names always hold the same
            // value.
            get
            {
                return MeterTransactionNumber;
            }
            set
            {
                MeterTransactionNumber = value;
            }
        }

        public override TicketType TicketType => TicketType.MeteredTicket;

        [XmlIgnore]
        [JsonIgnore]
        public override IEnumerable<TicketBase> ChildTickets => ChildMeteredTickets;
    }

}
