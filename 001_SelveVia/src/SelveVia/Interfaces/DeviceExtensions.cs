/*
 * Despite its name, holds only three operating system name string constants.
 */
namespace SelveVia.Interfaces
{
    public static class DeviceExtensions
    {
        public const string iOSName = "iOS";
        public const string AndroidOSName = "Android";
        public const string UwpName = "UWP";
    }
}
