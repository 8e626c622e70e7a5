/*
 * Route names for the RTM mobile endpoint. AppEndpointType IxleRiaMobile makes ServiceBase end in
 * that service's .svc path, and the public static strings name operations under it. Most values
 * are Pascal-case names, a few are lower-case hyphenated routes, and two are format strings.
 */
using SelveVia.Enums;

namespace SelveVia.Remote
{
    /// <summary>
    /// Ixleria service paths; the _17_0 and similar suffixes are part of the path the server
    /// expects.
    /// </summary>
    public class WebServiceLocationsRtm : WebServiceLocationsBase
    {
        protected override AppEndpoint AppEndpointType => AppEndpoint.IxleRiaMobile;

        public static string ChildConfigs = "ChildConfig";

        public static string CompanyConfig = "Config";

        public static string CurrentUser = "CurrentUser";

        public static string DeliveryComment = "DeliveryComment";

        public static string ForgotPin = "ForgotPin";

        public static string MeteredDeliveryComment = "MeteredDeliveryComment";

        /// <summary>
        /// MeteredTicket, GetStartupAction and IxleRia hold lower-case routes, unlike the
        /// Pascal-case operation names around them.
        /// </summary>
        public static string MeteredTicket = "metered-ticket";

        public static string SubmitMeteredPaperTicketNumber = "MeteredTicketPaperNumber";

        public static string SendMobileDiagnosticInfo = "MobileDiagnostic";

        public static string Register = "Register";

        public static string RegisterMulti = "RegisterMulti";

        /// <summary>
        /// SubmitRunPaperTicketNumber maps to IxleRiaPaperNumber. Field names and route values do
        /// not always match, so search by value when tracing a route.
        /// </summary>
        public static string SubmitRunPaperTicketNumber = "IxleRiaPaperNumber";

        public static string ServerTime = "ServerTime";

        public static string SubmitImage = "SubmitImage";

        public static string SubmitUserDb = "SubmitUserDb";

        public static string SubmitTicketImage = "SubmitTicketImage";

        public static string RunDeliveryTicket = "IxleRiaDelivery_17_0";

        public static string MeteredDeliveryTicket = "MeteredTicketDelivery_17_0";

        public static string GetDocumentSync = "GetDocumentSync_17_0";
        public static string GetFullSync = "GetFullSync_17_0";

        public static string TruckInfo = "TruckInfo";
        public static string Users = "Users";

        /// <summary>
        /// These are format strings: string.Format(Demurrage, 42) gives ticket/42/demurrage, and
        /// AdditionalFreightCharges fills its {0} the same way. These two are const, unlike the
        /// static fields around them.
        /// </summary>
        public const string Demurrage = "ticket/{0}/demurrage";
        public const string AdditionalFreightCharges = "ticket/{0}/additionalFreightCharges";

        public static string IxleRia = "ixleria";

        public static string GetStartupAction = "startup-action";

        /// <summary>
        /// PostVersion maps to VersionCheckRTM, a value that differs from the field name.
        /// </summary>
        public static string PostVersion = "VersionCheckRTM";

        public static string SearchIxleRia = "SearchIxleRia_17_0";

        public static string ConfirmTicketTransfer = "ConfirmTicketTransfer_15_1";

        public static string ExceptionWithCode = "ExceptionWithCode";

        public static string GetLoadRequestSharingDetail = "GetLoadRequestSharingDetail";

        public static string ClearWellSharingCache = "ClearWellSharingCache";
    }
}
