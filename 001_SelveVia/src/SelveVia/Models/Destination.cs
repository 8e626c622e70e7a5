/*
 * Describes a ticket destination with its time zone, operator, account and location ids; ToString
 * shows the description.
 */
namespace SelveVia.Models
{
    public class Destination
    {
        public virtual int DestinationId { get; set; }

        public int? TimeZoneId { get; set; }

        public string DestinationDesc { get; set; }

        public string FacilityOperator { get; set; }

        public string Account { get; set; }

        public int? DeliveryLocationAccountOfId { get; set; }

        public int? DeliveryLocationId { get; set; }

        public override string ToString()
        {
            return DestinationDesc;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every property declared here is a value type or
        /// string, so the copy's fields can be edited independently.
        /// </summary>
        public Destination Clone()
        {
            return this.MemberwiseClone() as Destination;
        }
    }
}
