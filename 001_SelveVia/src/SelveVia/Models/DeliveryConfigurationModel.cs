namespace SelveVia.Models
{
    /// <summary>
    /// This is locally stored information that describes how to capture some of the production related details about a location based on who is receiving the production.
    /// - Used while offloading production.
    /// </summary>
    public class DeliveryConfigurationModel
    {
        public int DeliveryLocationId { get; set; }

        /// <summary>
        /// Null means no time zone is known for the location; callers must supply their own
        /// fallback.
        /// </summary>
        public int? TimeZoneId { get; set; }

        /// <summary>
        /// Serialized to XML as CompanyId, so renaming the property does not change the stored
        /// element name.
        /// </summary>
        [System.Xml.Serialization.XmlElement("CompanyId")]
        public int MarketerCompanyId { get; set; }

        public int PrimaryTruckingCompanyId { get; set; }

        public int DeliveryLocationAccountOfId { get; set; }

        public string OffloadInstructions { get; set; }

        public bool RecordRailCarNumber { get; set; }

        public bool ShareAllIxleRiaDetails { get; set; }

        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }

        public string DestinationName { get; set; }

        public string FacilityOperator { get; set; }

        public bool ShareFullTicketDetails { get; set; }

        public string CountyName { get; set;}

        public int StateId { get; set; }

        public string AccountOfCompanyName { get; set; }

        public string PurchaserDestinationNumber { get; set; }

        public override string ToString()
        {
            // Joins three fields with spaces; a null field becomes an empty string, leaving extra
            // spaces rather than failing.
            return $"{DestinationName} {FacilityOperator} {AccountOfCompanyName}";
        }
    }
}
