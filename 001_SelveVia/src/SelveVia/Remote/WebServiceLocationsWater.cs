/*
 * Route names for the Water endpoint. AppEndpointType Water makes ServiceBase end in
 * WaterTicket/Service/WaterTicketV1.svc/. The values are const, so their text is built into every
 * caller.
 */
using SelveVia.Enums;

namespace SelveVia.Remote
{
    public class WebServiceLocationsWater : WebServiceLocationsBase
    {
        protected override AppEndpoint AppEndpointType => AppEndpoint.Water;

        public const string Register = "Register";

        /// <summary>
        /// RegisterMulti is a two-segment route, unlike the single-word Register.
        /// </summary>
        public const string RegisterMulti = "register/device";
        
        public const string Login = "GaugerLogin";

        public const string GetFullSync = "sync/all_7_0";

        public const string CompanyContactDetails = "company-contact-details";

        public const string LoadRequests = "LoadRequests";

        public const string WaterTicket = "water-ticket";
        public const string WaterDeliveryTicket = "water-delivery-ticket";

        public const string Signature = "Signature";

        public const string DriverNumber = "DriverNumber";

        public const string Device = "Device";

        /// <summary>
        /// CurrentUser here is the hyphenated current-user, unlike the RTM class's CurrentUser
        /// value.
        /// </summary>
        public const string CurrentUser = "current-user";

        public const string SubmitDeliveryComment = "SubmitDeliveryComment";

        public const string ServerTime = "ServerTime";

        public const string StartupAction = "startup-action";

        public const string Version = "version";

        public const string ClearWellSharingCache = "ClearWellSharingCache";

        /// <summary>
        /// Format strings with one {0}: string.Format(Demurrage, 7) gives ticket/7/demurrage.
        /// </summary>
        public const string Demurrage = "ticket/{0}/demurrage";
        public const string AdditionalFreightCharges = "ticket/{0}/additionalFreightCharges";

        public const string ArrivedAtShop = "arrived-at-shop";

        public const string SubmitTicketImage = "SubmitTicketImage";

        /// <summary>
        /// The body is empty, but the base constructor still runs first and sets Domains and
        /// CurrentDomain.
        /// </summary>
        public WebServiceLocationsWater()
        {
        }
    }
}
