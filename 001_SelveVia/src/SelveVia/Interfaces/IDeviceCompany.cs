namespace SelveVia.Interfaces
{
    /// <summary>
    /// Don't use this as it is obsolete
    /// </summary>
    [System.Obsolete("This was needed before a common model was moved to the .net standard shared code")]
    public interface IDeviceCompany
    {
        /// <summary>
        /// Kept only so older code still compiles; DeviceCompany replaces it.
        /// </summary>
        int CompanyDeviceId { get; set; }
        string AccessKey { get; set; }
        string CompanyName { get; set; }
        int CompanyId { get; set; }
        string DeviceName { get; set; }
    }
}
