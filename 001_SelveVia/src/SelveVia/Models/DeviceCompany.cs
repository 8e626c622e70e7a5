namespace SelveVia.Models
{
    /// <summary>
    /// This is locally stored information for an associated company with a device, it is a record of who a company is that a device is needed to provide services to.
    /// </summary>
    public class DeviceCompany
    {
        /// <summary>
        /// Holds the AccessKey a device uses for one company; there is one record per company
        /// served by the device.
        /// </summary>
        public int CompanyDeviceId { get; set; }

        public string AccessKey { get; set; }

        public string CompanyName { get; set; }

        public int CompanyId { get; set; }

        public string DeviceName { get; set; }
    }
}
