/*
 * Holds producer company ids and names with the users under each: test and pumper account ids and,
 * for several pumpers, first name, last name, email, password and phone text. Producers 1 to 4
 * follow one pattern of company id, name, test user id and pumper id with its text fields, so a
 * new producer needs the same set. Some wells in Ids.cs read MobileServiceIntegrationProducer1.
 * The literal 1202 is also written out in the expense ticket configurations and in
 * WellSharedFromMsit1ToMsitSc1, which do not read this field and would not follow a change to it.
 */
namespace SelveVia.UITests
{
    using Models;

    public partial class Ids
    {
        public static int testGaugerAtTestDotCom = 17267;

        public static int testAtGauger1DotCom = 24174;

        /// <summary>
        /// Read during static initialization by WellForIxleRias and WellForWaterTickets in
        /// Ids.cs.
        /// </summary>
        public static int MobileServiceIntegrationProducer1 = 1202;
        public static string MobileServiceIntegrationProducer1Name = "MobileServiceIntegrationProducer1";

        public static int testAtMsip1DotCom = 24732;
        

        public static int pumperAtMsip1DotCom = 24733;

        public static string pumperAtMsip1DotComFirstName = "Pumper";

        public static string pumperAtMsip1DotComLastName = "AtMsip";

        public static string pumperAtMsip1DotComEmail = "pumper@MSIP1.example";

        public static string pumperAtMsip1DotComPassword = "<password>";

        public static string pumperAtMsip1DotComPhoneNumber = "1234567890";

        /// <summary>
        /// Composed from the first and last name fields above, giving "Pumper AtMsip". It must stay
        /// below them because static initializers in one file run in text order; moved above them,
        /// it would hold only " ".
        /// </summary>
        public static string pumperAtMsip1DotComName = pumperAtMsip1DotComFirstName + " " + pumperAtMsip1DotComLastName;

        public static int pumper2AtMsip1DotCom = 25580;

        public static string pumper2AtMsip1DotComFirstName = "Pumper 2";

        public static string pumper2AtMsip1DotComLastName = "AtMsip";

        public static string pumper2AtMsip1DotComEmail = "pumper2@MSIP1.example";

        public static string pumper2AtMsip1DotComPassword = "<password>";

        /// <summary>
        /// The id field uses "filteredPumper" while its text fields use "filteredpumper", so
        /// references must match each spelling exactly.
        /// </summary>
        public static int filteredPumperAtMsip1DotCom = 25337;

        public static string filteredpumperAtMsip1DotComFirstName = "Filtered";

        public static string filteredpumperAtMsip1DotComLastName = "Pumper";

        public static string filteredpumperAtMsip1DotComEmail = "filteredpumper@msip1.example";

        public static string filteredpumperAtMsip1DotComPassword = "<password>";


        /// <summary>
        /// The text fields for this user drop the AtMsip1DotCom part that the id field carries.
        /// </summary>
        public static int subscriptionPumperAtMsip1DotCom = 26771;

        public static string subscriptionPumperFirstName = "Subscription";

        public static string subscriptionPumperLastName = "MobileIntegration";

        public static string subscriptionPumperEmail = "SubscriptionMobile@msip1.example";

        public static string subscriptionPumperPassword = "<password>";


        /// <summary>
        /// This and the next two users have ids only, with no name or login text.
        /// </summary>
        public static int routeFilteredPumperAtMsip1DotCom = 25517;

        public static int PasswordChangerAtMsip1DotCom = 25344;

        public static int oldpassAtMsip1DotCom = 25364;

        public static int MobileServiceIntegrationProducer2 = 1231;
        public static string MobileServiceIntegrationProducer2Name = "MobileServiceIntegrationProducer2";

        public static int testAtMsip2DotCom = 25578;

        public static int pumperAtMsip2DotCom = 25579;

        public static string pumperAtMsip2DotComFirstName = "Pumper";

        public static string pumperAtMsip2DotComLastName = "AtMsip2";

        public static string pumperAtMsip2DotComEmail = "pumper@MSIP2.example";

        public static string pumperAtMsip2DotComPassword = "<password>";


        public static int MobileServiceIntegrationProducer3 = 1233;
        public static string MobileServiceIntegrationProducer3Name = "MobileServiceIntegrationProducer3";

        public static int testAtMsip3DotCom = 26752;

        public static int pumperAtMsip3DotCom = 26753;

        public static string pumperAtMsip3DotComFirstName = "Pumper";

        public static string pumperAtMsip3DotComLastName = "AtMsip3";

        public static string pumperAtMsip3DotComEmail = "pumper@MSIP3.example";

        public static string pumperAtMsip3DotComPassword = "<password>";

        public static int MobileServiceIntegrationProducer4 = 1271;
        public static string MobileServiceIntegrationProducer4Name = "MobileServiceIntegrationProducer4";

        public static int testAtMsip4DotCom = 27903;

        public static int pumperAtMsip4DotCom = 27904;

        public static string pumperAtMsip4DotComFirstName = "Pumper";

        public static string pumperAtMsip4DotComLastName = "AtMsip4";

        public static string pumperAtMsip4DotComEmail = "pumper@MSIP4.example";

        public static string pumperAtMsip4DotComPassword = "<password>";


        /// <summary>
        /// Producer1 (56) and pumperAtProducer1DotCom form a company and user pair separate from
        /// the MobileServiceIntegration producers.
        /// </summary>
        public static int Producer1 = 56;

        public static int pumperAtProducer1DotCom = 13038;

        public static int _1AtTpaDotCom = 14048;

        public static int SelveviaSupportCompany = 51;
    }
}
