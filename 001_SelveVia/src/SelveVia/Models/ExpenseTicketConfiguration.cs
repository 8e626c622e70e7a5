/*
 * Describes one expense ticket setup for a producer and a trucking company. Each field has an
 * AvailableRequiredFlags value, paired where one exists with a default value or a measurement
 * mode.
 */
using SelveVia.Dto;

namespace SelveVia.Models
{
    public class ExpenseTicketConfiguration
    {
        public int ExpenseTicketConfigurationId { get; set; }

        public int? ProducerId { get; set; }
        public int? TruckingCompanyId { get; set; }

        public string Name { get; set; }

        public AvailableRequiredFlags TruckNumberFlags { get; set;  }
        public string TruckNumberDefault { get; set; }

        public AvailableRequiredFlags TrailerNumberFlags { get; set; }
        public string TrailerNumberDefault { get; set; }

        public AvailableRequiredFlags AfeLoeNumberFlags { get; set;  }

        public AvailableRequiredFlags SealsFlags { get; set; }

        public AvailableRequiredFlags VolumeMeasurementFlags { get; set; }
        public VolumeMeasurementMode? VolumeMeasurementMode { get; set; }

        public AvailableRequiredFlags ClosingColorCutFlags { get; set; }

        public AvailableRequiredFlags TimeMeasurementFlags { get; set; }
        public TimeMeasurementMode? TimeMeasurementMode { get; set; }

        public AvailableRequiredFlags ProductTypeFlags { get; set; }
        public int? ProductTypeIdDefault { get; set; }

        /// <summary>
        /// string.Format writes a null id as empty text, so Name "Std" with only trucker 5 gives
        /// "Std Producer: Trucker:5".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Producer:{1} Trucker:{2}", Name, ProducerId, TruckingCompanyId);
        }
    }
}
