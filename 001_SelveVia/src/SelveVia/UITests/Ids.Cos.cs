/*
 * Supplies fixed trucking-company and user identifiers, with matching names, emails and keys, for
 * the UI tests to enter or compare against. Each entry is a public static field on the partial Ids
 * class, so values from here and the other Ids files are read through one type name. The fields
 * are set when the type's static fields are initialized and are not readonly. A test that
 * reassigns a field, or edits a shared Company object, therefore changes it for every later reader
 * in the same run. Entries are mostly grouped by company: the company id comes first, followed by
 * its supervisor, gauger and trucker user ids.
 */
namespace SelveVia.UITests
{
    using Models;

    public partial class Ids
    {
        /// <summary>
        /// Holds 111, the same number as DeliveryLocation1_DlFtacoId, so either name can be used
        /// where that id is expected.
        /// </summary>
        public static int Marketer1DeliveryLocationFtacoMarketer2 = 111;

        public static int MobileServiceIntegrationTrucker1 = 1203;
        public static string MobileServiceIntegrationTrucker1Name = "MobileServiceIntegrationTrucker1";

        public static int supervisorAtMsit1DotCom = 24734;

        public static int trucker1AtMSIT1DotCom = 24735;
        public static string trucker1AtMSIT1DotComFirstName = "Trucker1";
        public static string trucker1AtMSIT1DotComLastName = "LastName";

        public static int PermanetAutomatedTrucketAtMSIT1DotCom = 26983;
        public static string PermanetAutomatedTrucketAtMSIT1DotComName = "Permanent Automated Testing";

        public static int trucker2AtMSIT1DotCom = 24736;

        public static int filteredAtMSIT1DotCom = 25238;

        public static int truckerDisabledAtMSIT1DotCom = 25123;

        public static int ChangesEmail = 25472;

        public static int gaugerAtMsit1DotCom = 25516;
        public static string gaugerAtMsit1DotComName = "gauger msit1";

        public static int gaugerSupervisorAtMsit1DotCom = 26916;
        public static string gaugerSupervisorAtMsit1DotComName = "GaugerSup Msitl1";

        public static int MobileServiceIntegrationTrucker2 = 1223;
        public static string MobileServiceIntegrationTrucker2Name = "MobileServiceIntegrationTrucker2";

        public static int supervisorAtMsit2DotCom = 25043;

        public static int trucker1AtMSIT2DotCom = 25052;

        public static int MobileServiceIntegrationTrucker3 = 1256;

        public static int MobileServiceIntegrationTrucker4 = 1257;
        public static string MobileServiceIntegrationTrucker4Name = "MobileServiceIntegrationTrucker4";

        public static int supervisorAtMsit4DotCom = 27327;

        public static int WaterTrucker1AtMSIT4DotCom = 27328;
        public static string WaterTrucker1AtMSIT4DotComFirstName = "WaterTrucker1";
        public static string WaterTrucker1AtMSIT4DotComLastName = "MSIT4";
        /// <summary>
        /// Built from the two name fields above during static initialization: "WaterTrucker1" + " "
        /// + "MSIT4" gives "WaterTrucker1 MSIT4". Static initializers within one file run in text
        /// order, so this line must stay below its parts. If it were moved above them, it would
        /// concatenate two nulls and hold only " ".
        /// </summary>
        public static string WaterTrucker1AtMSIT4DotComName = WaterTrucker1AtMSIT4DotComFirstName + " " + WaterTrucker1AtMSIT4DotComLastName;
        public static string WaterTrucker1AtMSIT4DotComEmail = "WaterTrucker1@msit4.example";
        public static string WaterTrucker1AtMSIT4DotComUserKey = "<user-key>";

        public static int RtmTrucker1AtMSIT4DotCom = 27329;
        public static string RtmTrucker1AtMSIT4DotComName = "RTMTrucker1 MSIT4";

        /// <summary>
        ///  MobileServiceIntegrationTruckerSubContracted1
        /// </summary>
        public static int MobileServiceIntegrationTruckerSubContracted1 = 1243;
        public static string MobileServiceIntegrationTruckerSubContracted1Name = "MobileServiceIntegrationTruckerSubContracted1";

        public static int gaugerAtmsitsc1DotCom = 27051;
        public static string gaugerAtmsitsc1DotComName = "Gauger AtMsitSc1DotCom";

        public static int gaugerSupervisorAtmsitsc1DotCom = 27299;
        public static string gaugerSupervisorAtmsitsc1DotComName = "GaugerSupervisor AtMsitSc1DotCom";

        public static int supervisorAtmsitsc1DotCom = 27044;
        public static string supervisorAtmsitsc1DotComName = "Supervisor ForMsitSubContracted1";

        public static int trucker1Atmsitsc1DotCom = 27050;
        public static string trucker1Atmsitsc1DotComUserKey = "<user-key>";
        public static string trucker1Atmsitsc1DotComEmail = "trucker1@MsitSc1.example";
        public static string trucker1Atmsitsc1DotComFirstName = "Trucker1";
        public static string trucker1Atmsitsc1DotComLastName = "AtMsitSc1DotCom";
        /// <summary>
        /// Composed in the same way from the first and last name fields above, giving "Trucker1
        /// AtMsitSc1DotCom". It must stay below them so that both are set first.
        /// </summary>
        public static string trucker1Atmsitsc1DotComName = trucker1Atmsitsc1DotComFirstName + " " + trucker1Atmsitsc1DotComLastName;

        public static int trucker2Atmsitsc1DotCom = 27735;
        public static string trucker2Atmsitsc1DotComUserKey = "<user-key>";
        public static string trucker2Atmsitsc1DotComEmail = "trucker2@MsitSc1.example";
        public static string trucker2Atmsitsc1DotComFirstName = "Trucker2";
        public static string trucker2Atmsitsc1DotComLastName = "AtMsitSc1DotCom";
        /// <summary>
        /// Gives "Trucker2 AtMsitSc1DotCom". The same ordering rule applies as for the trucker1
        /// name.
        /// </summary>
        public static string trucker2Atmsitsc1DotComName = trucker2Atmsitsc1DotComFirstName + " " + trucker2Atmsitsc1DotComLastName;

        public static int watertrucker1Atmsitsc1DotCom = 27863;
        public static string watertrucker1Atmsitsc1DotComUserKey = "<user-key>";
        public static string watertrucker1Atmsitsc1DotComEmail = "watertrucker1@MsitSc1.example";
        public static string watertrucker1Atmsitsc1DotComFirstName = "WaterTrucker1";
        public static string watertrucker1Atmsitsc1DotComLastName = "AtMsitSc1DotCom";
        /// <summary>
        /// Gives "WaterTrucker1 AtMsitSc1DotCom". It depends on the two fields directly above being
        /// initialized first.
        /// </summary>
        public static string watertrucker1Atmsitsc1DotComName = watertrucker1Atmsitsc1DotComFirstName + " " + watertrucker1Atmsitsc1DotComLastName;

        public static int MobileServiceIntegrationTruckerSubContracted2 = 1245;
        public static string MobileServiceIntegrationTruckerSubContracted2Name = "MobileServiceIntegrationTruckerSubContracted2";

        public static int gaugerAtmsitsc2DotCom = 27053;
        public static string gaugerAtmsitsc2DotComName = "Gauger AtMsitSc2DotCom";

        public static int gaugerSupervisorAtmsitsc2DotCom = 27298;
        public static string gaugerSupervisorAtmsitsc2DotComName = "GaugerSupervisor AtMsitSc2DotCom";

        public static int supervisorAtmsitsc2DotCom = 27047;
        public static string supervisorAtmsitsc2DotComName = "Supervisor AtMsitSc2DotCom";

        public static int trucker1Atmsitsc2DotCom = 27052;
        public static string trucker1Atmsitsc2DotComName = "Trucker1 AtMsitSc2DotCom";

        /// <summary>
        /// Holds 1245, the same id as MobileServiceIntegrationTruckerSubContracted2. The three
        /// fields after it repeat that company's supervisor (27047), gauger (27053) and gauger
        /// supervisor (27298) ids, so tests written against either set of names reach the same
        /// company and users.
        /// </summary>
        public static int MobileServiceIntegrationTruckerSubContracted3 = 1245;

        public static int supervisorAtMsitsc3DotCom = 27047;

        public static int gaugerAtMsitSc3Dotcom = 27053;

        public static int gaugerSupervisorAtMsitSc3Dotcom = 27298;

        /// <summary>
        /// Kept as a Company object so that id and name travel together. The static field holds one
        /// shared instance, so a property changed through it is seen by every test that reads it
        /// afterwards.
        /// </summary>
        public static Company MobileServiceIntegrationWaterTrucker1 = new Company
        {
            CompanyId = 1207,
            CompanyName = "MobileServiceIntegrationWaterTrucker1"
        };

        public static int supervisorAtMsiwt1DotCom = 24764;

        public static int trucker1AtMsiwt1DotCom = 24765;
        public static string trucker1AtMsiwt1DotComFirstName = "Trucker1";
        public static string trucker1AtMsiwt1DotComLastName = "Msit1";
        public static string trucker1AtMsiwt1DotComEmail = "trucker1@msiwt1.example";
        public static string trucker1AtMsiwt1DotComUserKey = "<user-key>";


        /// <summary>
        /// Holds 24972, the same value as supervisorAtMiswt2DotCom further down.
        /// </summary>
        public static int trucker2AtMsiwt1DotCom = 24972;

        /// <summary>
        /// Device id, access key and device name are kept side by side as the settings of one
        /// device.
        /// </summary>
        public static int CompanyDeviceId = 3455;
        public static string CompanyDeviceAccessKey = "<device-access-key>";
        public static string DeviceName = "autotest";

        /// <summary>
        /// Built like MobileServiceIntegrationWaterTrucker1: id 1235 and its name text in one
        /// shared Company instance.
        /// </summary>
        public static Company MobileServiceIntegrationWaterTrucker2 = new Company
        {
            CompanyId = 1235,
            CompanyName = "MobileServiceIntegrationWaterTrucker2"
        };

        public static string Msiwt2SupervisorEmail = "supervisor@msiwt2.example";

        public static int supervisorAtMiswt2DotCom = 24972;

        /// <summary>
        ///  MobileServiceIntegrationWaterTruckerSubContracted1
        /// </summary>
        public static int MobileServiceIntegrationWaterTruckerSubContracted1_Id = 1273;
        public static string MobileServiceIntegrationWaterTruckerSubContracted1_Name = "MobileServiceIntegrationWaterTruckerSubContracted1";

        public static int supervisorAtMsiwtsc1DotCom_Id = 27927;

        public static int trucker1AtMsiwtsc1DotCom_Id = 27928;
        /// <summary>
        /// Kept as a string so the digits are stored exactly as written, including any leading
        /// zero, rather than as a number.
        /// </summary>
        public static string trucker1AtMsiwtsc1DotCom_Phone = "5555550100";
        public static string trucker1AtMsiwtsc1DotCom_ApiKey = "<api-key>";
        public static string trucker1AtMsiwtsc1DotCom_FirstName = "Trucker1";
        public static string trucker1AtMsiwtsc1DotCom_LastName = "Msiwtsc1";
        public static string trucker1AtMsiwtsc1DotCom_Email = "trucker1@msiwtsc1.example";


        /// <summary>
        /// Trucking1 (66) and TestAtTrucking1DotCom (13031) pair a company id with a user id.
        /// Trucking2 carries no user id.
        /// </summary>
        public static int Trucking1 = 66;
        public static int TestAtTrucking1DotCom = 13031;

        public static int Trucking2 = 67;
    }
}
