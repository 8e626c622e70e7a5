/*
 * Test users for the UI tests, each a UserInfo filled with one account's key, company, driver
 * name, email and server id. The values come from constants in SelveVia.UITests.Ids and
 * MobileServiceIntegrationWaterTrucker1. Every user gets the same PIN, a submitted signature,
 * state id -1 and the Trucker user type. The accounts differ only in which constants fill the
 * account fields.
 */
using SelveVia.Models.Enums;
using SelveVia.UITests;
using SelveVia.UITests.Utilities;
using WaterTicket.Models;
using static SelveVia.UITests.Ids;

namespace WaterTicket.UITests.AppExtensions
{
    public class MockUser
    {
        /// <summary>
        /// DefaultPin is a static field, not a constant. The constructor and each factory read it
        /// when they run, so a change affects only users created afterwards.
        /// </summary>
        public static string DefaultPin = "1111";

        public UserInfo UserInfo;
        public bool shouldMarkSignatureSent;

        /// <summary>
        /// The constructor already fills in the default trucker account. The factories below build
        /// on it and then replace UserInfo with a new object.
        /// </summary>
        public MockUser()
        {
            UserInfo = new UserInfo
            {
                ApiKey = trucker1AtMsiwt1DotComUserKey,
                UserPin = DefaultPin,
                CompanyName = MobileServiceIntegrationWaterTrucker1.CompanyName,
                CompanyId = MobileServiceIntegrationWaterTrucker1.CompanyId,
                DriverFirstName = trucker1AtMsiwt1DotComFirstName,
                DriverLastName = trucker1AtMsiwt1DotComLastName,
                Email = trucker1AtMsiwt1DotComEmail,
                HasSubmittedSignature = true,
                UserServerId = trucker1AtMsiwt1DotCom,
                DefaultStateId = -1,
                UserType = UserType.Trucker
            };
        }

        /// <summary>
        /// Gives the same field values the constructor sets, built as a new UserInfo object.
        /// </summary>
        public static MockUser CreateDefaultUser()
        {
            MockUser mockUser = new MockUser();
            mockUser.UserInfo = new UserInfo
            {
                ApiKey = trucker1AtMsiwt1DotComUserKey,
                UserPin = DefaultPin,
                CompanyName = MobileServiceIntegrationWaterTrucker1.CompanyName,
                CompanyId = MobileServiceIntegrationWaterTrucker1.CompanyId,
                DriverFirstName = trucker1AtMsiwt1DotComFirstName,
                DriverLastName = trucker1AtMsiwt1DotComLastName,
                Email = trucker1AtMsiwt1DotComEmail,
                HasSubmittedSignature = true,
                UserServerId = trucker1AtMsiwt1DotCom,
                DefaultStateId = -1,
                UserType = UserType.Trucker
            };
            return mockUser;
        }

        /// <summary>
        /// Uses the WaterTrucker1 account and company under the MSIT4 constants in place of the
        /// default account.
        /// </summary>
        public static MockUser CreateOilAndWaterAutomatedDebugUser()
        {
            MockUser mockUser = new MockUser();
            mockUser.UserInfo = new UserInfo
            {
                ApiKey = WaterTrucker1AtMSIT4DotComUserKey,
                UserPin = DefaultPin,
                CompanyName = MobileServiceIntegrationTrucker4Name,
                CompanyId = MobileServiceIntegrationTrucker4,
                DriverFirstName = WaterTrucker1AtMSIT4DotComFirstName,
                DriverLastName = WaterTrucker1AtMSIT4DotComLastName,
                Email = WaterTrucker1AtMSIT4DotComEmail,
                HasSubmittedSignature = true,
                UserServerId = WaterTrucker1AtMSIT4DotCom,
                DefaultStateId = -1,
                UserType = UserType.Trucker
            };
            return mockUser;
        }

        /// <summary>
        /// Uses the subcontracted trucker company and its water trucker account, named by the
        /// msitsc1 constants.
        /// </summary>
        public static MockUser CreateMsitsc1WaterSubContractedAutomatedDebugUser()
        {
            MockUser mockUser = new MockUser();
            mockUser.UserInfo = new UserInfo
            {
                ApiKey = watertrucker1Atmsitsc1DotComUserKey,
                UserPin = DefaultPin,
                CompanyName = MobileServiceIntegrationTruckerSubContracted1Name,
                CompanyId = MobileServiceIntegrationTruckerSubContracted1,
                DriverFirstName = watertrucker1Atmsitsc1DotComFirstName,
                DriverLastName = watertrucker1Atmsitsc1DotComLastName,
                Email = watertrucker1Atmsitsc1DotComEmail,
                HasSubmittedSignature = true,
                UserServerId = watertrucker1Atmsitsc1DotCom,
                DefaultStateId = -1,
                UserType = UserType.Trucker
            };
            return mockUser;
        }

        /// <summary>
        /// Uses the subcontracted water-trucker company and account, whose constant names end in
        /// _Name, _Id, _ApiKey and similar suffixes.
        /// </summary>
        public static MockUser CreateWaterSubContractedUser()
        {
            MockUser mockUser = new MockUser();
            mockUser.UserInfo = new UserInfo
            {
                ApiKey = trucker1AtMsiwtsc1DotCom_ApiKey,
                UserPin = DefaultPin,
                CompanyName = MobileServiceIntegrationWaterTruckerSubContracted1_Name,
                CompanyId = MobileServiceIntegrationWaterTruckerSubContracted1_Id,
                DriverFirstName = trucker1AtMsiwtsc1DotCom_FirstName,
                DriverLastName = trucker1AtMsiwtsc1DotCom_LastName,
                Email = trucker1AtMsiwtsc1DotCom_Email,
                HasSubmittedSignature = true,
                UserServerId = trucker1AtMsiwtsc1DotCom_Id,
                DefaultStateId = -1,
                UserType = UserType.Trucker
            };
            return mockUser;
        }
    }
}
