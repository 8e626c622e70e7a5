/*
 * Settable data model of a tank for UI tests, tied to a well by WellId and typed by TankTypeId.
 */
using System;
namespace SelveVia.UITests.Models
{

    public class Tank
    {
		

        public int TankId { get; set; }
        

        public string TankValue { get; set; }
        
		

        public int WellId { get; set; }
        
		

        public int TankTypeId { get; set; }
        

        /// <summary>
        /// ProducerId is a string here, unlike the integer ids on the other models.
        /// </summary>
        public string ProducerId { get; set; }
        

        public bool IsDisabled { get; set; }
        

        /// <summary>
        /// HasDownload and IsWater are nullable bools, so their value can be unknown.
        /// </summary>
        public Nullable<bool> HasDownload { get; set; }
        

        public Nullable<bool> IsWater { get; set; }
        
		

        public Nullable<int> FileTypeId { get; set; }
        

        public short IncrementDenominator { get; set; }
        

        public string TankReferenceNumber { get; set; }
        
		

        public int PreviousId { get; set; }
        

        public System.DateTime CreationDate { get; set; }
        
		

        public string AfeLoe { get; set; }
    }
}
