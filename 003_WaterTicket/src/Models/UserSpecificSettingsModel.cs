using SelveVia.Models;

namespace WaterTicket.Models
{
    /// <summary>
    /// A driver's printer and print settings in the water app.
    /// </summary>
    public class UserSpecificSettingsModel : UserSpecificSettingsModelBase
    {
    }
}
