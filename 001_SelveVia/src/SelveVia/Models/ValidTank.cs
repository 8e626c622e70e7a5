using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace SelveVia.Models
{
    /// <summary>
    /// Grind-out values of the tank a ticket was taken from.
    /// </summary>
    public class ValidTank
    {
        public int ValidTankId { get; set; }
        public decimal? ObsGravity { get; set; }
        public decimal? ObsTemp { get; set; }

        /// <summary>
        /// Old name of BswPercentage; reads and writes it.
        /// </summary>
        [Obsolete("Use BswPercentage"), JsonIgnore, XmlIgnore]
        public decimal? Bsw
        {
            get { return BswPercentage; }
            set { BswPercentage = value; }
        }

        public decimal? BswPercentage { get; set; }

        /// <summary>
        /// Depth in inches with decimal increments
        /// </summary>
        public decimal? BswDepthInInches { get; set; }
    }
}
