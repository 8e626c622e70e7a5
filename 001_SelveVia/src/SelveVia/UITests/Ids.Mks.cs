/*
 * Lists marketer company ids and names with user ids placed after each company, plus a company
 * that shares no wells with truckers and one of its marketers.
 * MobileServiceIntegrationMarketer1Name and MobileServiceIntegrationMarketer2Name hold the same
 * text as the Ftaco strings of the two delivery-location DlFtaco groups. The same text therefore
 * appears in both places.
 */
namespace SelveVia.UITests
{
    using Models;

    public partial class Ids
    {
        public static int MobileServiceIntegrationMarketer1 = 1206;
        public static string MobileServiceIntegrationMarketer1Name = "MobileServiceIntegrationMarketer1";

        public static int marketerAtmsim1DotCom = 24752;

        public static int managementAtMsim1DotCom = 24755;

        public static int gaugerAtMsim1DotCom = 24938;

        public static int noLoadsGauger = 25462;

        public static int gaugerSupervisor = 25515;

        public static int gaugerSupervisor2 = 26897;

        public static int MobileServiceIntegrationMarketer2 = 1209;
        public static string MobileServiceIntegrationMarketer2Name = "MobileServiceIntegrationMarketer2";

        public static int managementAtMsim2DotCom = 24770;

        public static int MobileServiceIntegrationMarketer3 = 1244;
        public static string MobileServiceIntegrationMarketer3Name = "MobileServiceIntegrationMarketer3";

        public static int managementAtMsim3DotCom = 27045;

        public static int MobileServiceIntegrationMarketer4 = 1272;
        public static string MobileServiceIntegrationMarketer4Name = "MobileServiceIntegrationMarketer4";

        public static int managementAtMsim4DotCom = 27905;

        public static int CompanyNotSharingAnyWellsToTruckers = 1309;

        public static int MarketerAtCompanyNotSharingAnyWellsToTruckers_Id = 28255;

        public static int Marketer1Test = 61;
    }
}
