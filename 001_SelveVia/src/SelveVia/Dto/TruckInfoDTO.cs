/*
 * Company name, address, phone and emergency number shown for a truck.
 */
namespace SelveVia.Dto
{
    public class TruckInfoDTO {
        public string CompanyAddress { get; set; }
        public string CompanyName { get; set; }
        public string CompanyPhoneNumber { get; set; }
        public string EmergencyNumber { get; set; }
    }
}
