/*
 * Holds device and company ids, company name and access key; strings default empty.
 */
namespace SelveVia.Dto
{
    public class ResponseMultiDTO
    {
        public int CompanyDeviceId { get; set; }

        public int CompanyId { get; set; }

        public string CompanyName { get; set; } = "";

        public string AccessKey { get; set; } = "";
    }
}
