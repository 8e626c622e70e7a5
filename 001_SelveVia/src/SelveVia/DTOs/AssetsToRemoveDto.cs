using System.Collections.Generic;

namespace SelveVia.DTOs
{
    /// <summary>
    /// ResourceNumbers of the wells, tanks and meters no longer shared with the user.
    /// </summary>
    public class AssetsToRemoveDto
    {
        public List<string> WellNumbersToRemove { get; set; } = new List<string>();

        public List<string> TankNumbersToRemove { get; set; } = new List<string>();

        public List<string> MeterNumbersToRemove { get; set; } = new List<string>();
    }
}
