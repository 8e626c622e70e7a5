/*
 * Supplies the named locations a pumper client calls on its web service as public static strings,
 * and ties an instance to the pumper application by overriding the base class's AppEndpointType.
 * The strings are shared by all instances; the endpoint type is the only per-instance member.
 */
using SelveVia.Remote;

namespace PumperMobile.Common
{
    public class WebServiceLocationsPumper : WebServiceLocationsBase
    {
        /// <summary>
        /// These fields are static but not readonly, so any code may reassign one at runtime, and
        /// every later read from anywhere sees the new text.
        /// </summary>
        public static string PumperLogin = "PumperLogin";
        public static string PumperTickets = "PumperTickets";

        public static string AddSubscription = "AddSubscription";
        public static string AddMultipleWellSubscriptions = "AddMultipleWellSubscriptions";
        public static string AddWellSubscriptionsByField = "AddWellSubscriptionsByField";
        public static string AddWellSubscriptionsByRoute = "AddWellSubscriptionsByRoute";

        public static string RemoveSubscription = "RemoveSubscription";
        public static string RemoveMultipleWellSubscriptions = "RemoveMultipleWellSubscriptions";
        public static string RemoveWellSubscriptionsByField = "RemoveWellSubscriptionsByField";
        public static string RemoveWellSubscriptionsByRoute = "RemoveWellSubscriptionsByRoute";
        public static string RemoveAllWellSubscriptionsForUser = "RemoveAllWellSubscriptionsForUser";

        public static string SubmitPumperTicket = "SubmitPumperTicket";
        /// <summary>
        /// Several values differ from their field names, as here and in
        /// SubmitPumperReviewedWaterTicket and PumperPhoneNumber, so searching for a location by
        /// its text needs the value, not the name.
        /// </summary>
        public static string SubmitPumperReviewedMeteredTicket = "pumper-review";
        public static string SubmitPumperReviewedWaterTicket = "SubmitWaterTicketReview";
        public static string SubmitLoadRequestPatch = "LoadRequest";
        public static string SubmitMultipleLoadRequests = "SubmitMultipleLoadRequests_13_0";
        public static string PumperPhoneNumber = "PumperNumber";
        public static string CancelLoadRequest = "CancelLoadRequest";
        public static string LoadRequestStatus = "LoadRequestStatus";

        public static string SubmitManualSealEvent = "manual-seal-events";

        public static string UpdatePassword = "UpdatePassword";

        public static string SubmitPumperCreatedIxleRia = "PostIxleRia";
        public static string SubmitPumperCreatedMeteredTicket = "PostMeteredTicket";
        public static string GetImagesForTicket = "GetImagesForTicket";
        public static string SubmitTicketImage = "SubmitTicketImage";

        public static string UnsubscribedWells = "UnsubscribedWells";
        public static string Subscriptions = "Subscriptions";

        public static string GetPin = "GetPin";
        public static string GetApprovals = "GetApprovals";

        public static string GetStartupAction = "startup-action";
        public static string PostVersion = "VersionCheckPumper";
        public static string GetServerTime = "ServerTime";
        public static string GetCrudeTypes = "GetCrudeTypes";
        public static string GetGuestPdfLinkForTicket = "GetGuestPdfLinkForTicket";

        /// <summary>
        /// The _13_0 suffix is part of the string itself, as in SubmitMultipleLoadRequests.
        /// </summary>
        public static string PumperAssetSync = "PumperSync_13_0";
        public static string PumperDocumentSync = "PumperDocumentSync_13_0";
        public static string GetLoadRequest = "GetLoadRequest";

        /// <summary>
        /// Returns AppEndpoint.Pumper for every instance; because the strings above are static,
        /// this override does not change them.
        /// </summary>
        protected override AppEndpoint AppEndpointType => AppEndpoint.Pumper;
    }
}
