using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SelveVia.Models.Enums;

namespace SelveVia.Models
{
    /// <summary>
    /// This is for a legacy non-meter system underlying API
    /// </summary>
    [XmlType("IxleRia")]
    public class IxleRiaModel : TicketBase
    {
        /// <summary>
        /// A ixleria keeps its children as run tickets, and unlike a metered ticket it defaults
        /// to manual gauging.
        /// </summary>
        public List<IxleRiaModel> ChildIxleRias { get; set; } = new List<IxleRiaModel>();

        /// <summary>
        /// Default to MANUAL_GAUGING but when user chooses LEASE_METER we update this to that
        /// </summary>
        public override IxleRiaMeasurementMethod IxleRiaMeasurementMethod { get; set; } = IxleRiaMeasurementMethod.ManualGauging;

        public IxleRiaModel() : base()
        {
        }

        //does a shallow copy of another IxleRia
        public IxleRiaModel(IxleRiaModel ixleria)
        {
            // Copies through the runtime type, so the public fields and settable properties of any
            // subclass are copied too.
            var type = ixleria.GetType();

            foreach (var field in type.GetFields())
            {
                // This is a shallow copy, so ChildIxleRias and any other reference values are
                // shared with the source.
                field.SetValue(this, field.GetValue(ixleria));
            }

            foreach (var property in type.GetProperties())
            {
                // Getter-only members such as TicketType and ChildTickets are skipped.
                if (!property.CanWrite) continue;

                property.SetValue(this, property.GetValue(ixleria));
            }
        }

        //these properties exist only in off-line mode
        [XmlIgnore]
        [JsonIgnore]
        public override IEnumerable<TicketBase> ChildTickets => ChildIxleRias;

        public int UNType { get; set; }

        public bool ManualLease { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public decimal? CalculatedGrossStandardBarrels { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public decimal? CalculatedNetBarrels { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public decimal? CalculatedCorrectedGravity { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public decimal? CalculatedActualGrossBarrels { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public decimal? CalculatedOpenStandardGrosBarrels { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public decimal? CalculatedOpenActualBarrels { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public decimal? CalculatedCloseStandardGrossBarrels { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public decimal? CalculatedCloseActualGrossBarrels { get; set; }

        //IxleRiaId and MasterId are equivalent.  This is xml serialization so it does not serialize the MeteredTicketId since this object is inherited
        [XmlIgnore]
        [JsonIgnore]
        public int IxleRiaId
        {
            get
            {
                // Reading or writing IxleRiaId goes straight to MasterId.
                return MasterId;
            }
            set
            {
                MasterId = value;
            }
        }

        /// <summary>
        /// Each ticket class fixes its own TicketType, and IxleRiaModel returns IxleRia.
        /// </summary>
        public override TicketType TicketType => TicketType.IxleRia;
    }
}
