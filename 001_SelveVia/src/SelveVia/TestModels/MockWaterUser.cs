/*
 * Test user models. MockWaterUser pairs a UserInfo with a signature flag and the default PIN 1111,
 * and UserInfo is a settable IPinLoginUser.
 */
using SelveVia.Interfaces;
using SelveVia.Models.Enums;

namespace SelveVia.TestModels
{
    public class MockWaterUser
    {
        public UserInfo UserInfo;
        public bool shouldMarkSignatureSent;
        public string DefaultPin = "1111";
    }
    public class UserInfo : IPinLoginUser
    {
        public UserType UserType { get; set; }
        public string UserKey { get; set; }
        public string UserPin { get; set; }
        public string CompanyName { get; set; }
        public int CompanyId { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string Version { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// New UserInfo instances start active, with DefaultStateId -1, unless a test sets other
        /// values.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public bool HasSubmittedSignature { get; set; }
        public int DefaultStateId { get; set; } = -1;
        public int UserServerId { get; set; }
        public string PhoneNumber { get; set; }
    }
}
