using SelveVia.Models;

namespace WaterTicket.Models
{
    /// <summary>
    /// A driver registered on this device for the water app, found by ApiKey and logged in by PIN.
    /// </summary>
    public class UserInfo : PinLoginUserBase
    {
    }
}
