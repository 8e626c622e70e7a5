/*
 * Settable data model of a meter for UI tests. A meter can be tied to a well, a delivery location
 * or a truck through nullable ids. A run of Has* booleans records which readings and factors it
 * carries, and ToString gives a short label of name and id.
 */
using System;
namespace SelveVia.UITests.Models
{

    public class Meter
    {
		

        public int MeterId { get; set; }
        
        		

        /// <summary>
        /// WellId, DeliveryLocationId and TruckId are each nullable, and the class does not require
        /// any of them to be set.
        /// </summary>
        public Nullable<int> WellId { get; set; }
        
        		

        public Nullable<int> DeliveryLocationId { get; set; }
        

        public string MeterName { get; set; }
        

        public bool HasGrossVolume { get; set; }
        

        public bool HasNetVolume { get; set; }
        

        public bool HasOpenMeter { get; set; }
        

        public bool HasCloseMeter { get; set; }
        

        public bool HasBSW { get; set; }
        

        public bool HasMeterFactor { get; set; }
        

        public bool HasCompressionFactor { get; set; }
        

        public bool HasCorrectionFactor { get; set; }
        

        public bool HasObsGravity { get; set; }
        

        public bool HasActualGravity { get; set; }
        

        public bool HasSpecificGravity { get; set; }
        

        public bool HasObsTemp { get; set; }
        

        public bool HasAverageTemp { get; set; }
        

        public bool HasBarrels { get; set; }
        

        public bool HasGallons { get; set; }
        

        public bool GrindoutRequired { get; set; }
        

        public string Barcode { get; set; }
        
        		

        public Nullable<int> CalculationPlanId { get; set; }
        
        		

        /// <summary>
        /// ProvedMeterFactor is a nullable decimal, so a missing value stays null rather than
        /// becoming 0.
        /// </summary>
        public Nullable<decimal> ProvedMeterFactor { get; set; }
        

        public bool IsDisabled { get; set; }
        
        		

        public Nullable<int> PreviousId { get; set; }
        
        		

        public Nullable<System.DateTime> CreationDate { get; set; }
        
        		

        public Nullable<int> TruckId { get; set; }
        
        		

        public Nullable<int> MeteredTicketCalculationPlanId { get; set; }
        

        public bool IsActive { get; set; }
        

        public bool HasMiles { get; set; }
        

        public bool HasTareWeight { get; set; }
        

        public bool HasGrossWeight { get; set; }
        

        public bool HasUnloadedWeight { get; set; }
        

        public bool HasNetWeight { get; set; }
        
        		

        public bool HasBillableBarrels { get; set; }


        /// <summary>
        /// Example: MeterName M1 and MeterId 7 give "M1 : 7", and a null MeterName gives " : 7".
        /// </summary>
        public override string ToString()
        {
            return $"{MeterName} : {MeterId}";
        }

    }
}
