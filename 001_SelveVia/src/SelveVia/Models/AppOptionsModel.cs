/*
 * Holds app settings: the chosen theme, and whether device location may be used, which is on for a
 * new instance.
 */
using SelveVia.Enums;

namespace SelveVia.Models
{
    public class AppOptionsModel
    {
        public AppTheme AppTheme { get; set; }

        public bool UseDeviceLocation { get; set; } = true;
    }
}
