/*
 * Settable data model of an expense ticket configuration for UI tests, keyed by
 * ExpenseTicketConfigurationId and TruckingCompanyId.
 */
using System;
namespace SelveVia.UITests.Models
{

    public class ExpenseTicketConfiguration
    {
		

        public int ExpenseTicketConfigurationId { get; set; }
        
        		

        public int TruckingCompanyId { get; set; }
        
        		

        /// <summary>
        /// ProducerId and the two measurement mode ids are nullable and may be absent.
        /// </summary>
        public Nullable<int> ProducerId { get; set; }
        

        public string Name { get; set; }
        

        /// <summary>
        /// The Flags fields are raw ints, and this class gives no meaning to their values.
        /// </summary>
        public int TruckNumberFlags { get; set; }
        

        public string TruckNumberDefault { get; set; }
        

        public int TrailerNumberFlags { get; set; }
        

        public string TrailerNumberDefault { get; set; }
        

        public int AfeLoeNumberFlags { get; set; }
        

        public int SealsFlags { get; set; }
        

        public int VolumeMeasurementFlags { get; set; }
        
        		

        public Nullable<int> VolumeMeasurementModeId { get; set; }
        

        public int TimeMeasurementFlags { get; set; }
        
        		

        public Nullable<int> TimeMeasurementModeId { get; set; }
    }
}
