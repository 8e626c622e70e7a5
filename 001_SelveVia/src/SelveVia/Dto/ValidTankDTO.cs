/*
 * Holds gravity, temperature and Bsw readings for a valid tank, with obsolete aliases over the
 * current properties.
 */
using System;

namespace SelveVia.Dto {
    public class ValidTankDTO {
        public int ValidTankId { get; set; }
        public decimal? ObsGravity { get; set; }
        public decimal? ObsTemp { get; set; }
        [Obsolete("Use BswPercentage")]
        public decimal? Bsw
        {
            // Passes straight through to BswPercentage.
            get
            {
                return BswPercentage;
            }
            set { BswPercentage = value; }
        }
        public decimal? BswPercentage { get; set; }

        /// <summary>
        /// Must be converted to fourths for XML
        /// </summary>

        [Obsolete("Use BswDepthInInches")]
        public decimal? BswDepth
        {
            // The old name counts quarter inches: 2.5 inches reads as 10, setting 10 stores 2.5,
            // and null stays null.
            get
            {
                return BswDepthInInches * 4;
            }
            set { BswDepthInInches = value / 4; }
        }
        /// <summary>
        /// Depth in inches with decimal increments
        /// </summary>
        public decimal? BswDepthInInches { get; set; }
    }
}
