/*
 * Describes a tank type and can derive its height and barrel volume by parsing words of
 * TankDescription split on single spaces.
 */
using System;

namespace SelveVia.Models
{
    public class TankType
    {
        public int TankTypeId { get; set; }
        public string TankDescription { get; set; }
        public decimal Increment { get; set; }
        
        public decimal HeightInFeet { get; set; }
        
        public decimal VolumeInBarrels { get; set; }
        
        public override string ToString()
        {
            return this.TankDescription + " (" + this.Increment + ")";
        }

        /// <summary>
        /// Word 0 sets feet and word 3 sets barrels, so "12 a b 400" yields 12 and 400. Feet stay
        /// at 2 only for a null or empty description, because a failed TryParse writes 0. Fewer
        /// than four words leave the volume at 0.
        /// </summary>
        public void AssignNumericalValuesFromTankDescription()
        {
            int feet = 2;
            if (!String.IsNullOrEmpty(TankDescription))
            {
                int.TryParse(this.TankDescription.Split(' ')[0], out feet);
            }
            this.HeightInFeet = feet;

            decimal volume = 0;
            if (!String.IsNullOrEmpty(TankDescription) && this.TankDescription.Split(' ').Length > 3)
            {
                decimal.TryParse(this.TankDescription.Split(' ')[3], out volume);
            }
            this.VolumeInBarrels = volume;
        }
    }
}
