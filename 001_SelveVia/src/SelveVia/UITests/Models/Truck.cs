/*
 * Settable data model of a truck for UI tests, with its company, number, activity flags and an
 * optional linked meter.
 */
using System;
namespace SelveVia.UITests.Models
{

    public class Truck
    {
		

        public int TruckId { get; set; }
        
		

        public int TruckingCompanyId { get; set; }
        

        public string TruckingCoTruckNumber { get; set; }
        

        public bool ServicesIxleRiaLoads { get; set; }
        

        public bool ServicesExpenseTicketLoads { get; set; }
        

        public bool IsActive { get; set; }
        
		

        /// <summary>
        /// Null when no meter is linked.
        /// </summary>
        public Nullable<int> MeterId { get; set; }
        

        public bool IsUtilityTruck { get; set; }
    }
}
