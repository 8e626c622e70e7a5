// Stand-in for the backend service's error replies: a status code and the DetailedInformationDTO
// body that the app's WebServicesBase reads, with a code from its ServiceExceptionResponseCode.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn.Server
{
    public class ServiceError : Exception
    {
        // Codes of the app's ServiceExceptionResponseCode that this stand-in answers with, and
        // their Description / DetailedDescription texts.
        public const int Disabled = 1, Unauthorized = 2, InvalidAuthCode = 7, ApplicationHeaderRequired = 8,
            InvalidDeviceHeader = 9, MissingAuthenticationHeader = 10, CompanyDoesNotSupportWaterTicketMobileRegistrations = 12,
            AssetNotShared = 1001, TicketNotFound = 1005, MissingFreightChargeEvent = 4000, DemurrageEventMustHaveHours = 4001,
            ResourceNotFound = 9000, ValidationFailed = 9001, TrailerNumberTooLong = 10001;

        static readonly Dictionary<int, (int Status, string Description, string Detail)> Codes = new()
        {
            [Disabled] = (403, "Disabled", "Your account has been disabled.  Please contact support on (555) 010-0199 or at support@helpdesk.example"),
            [Unauthorized] = (401, "Unauthorized", "You are not currently authorized.  Please contact support on (555) 010-0199 or at support@helpdesk.example"),
            [InvalidAuthCode] = (400, "Invalid Auth Code", "The Authorization Code provided is either invalid, expired, or already used."),
            [ApplicationHeaderRequired] = (401, "Application Header Required", "Application key is required to access the service"),
            [InvalidDeviceHeader] = (401, "Invalid Device Header", "Invalid Device header format"),
            [MissingAuthenticationHeader] = (401, "Missing User or Device Authentication Header", "You must supply a user or device authentication header to access the service"),
            [CompanyDoesNotSupportWaterTicketMobileRegistrations] = (400, "Company does not support Water Ticket Mobile registrations", "The company you are registering with does not support Water Ticket Mobile registrations."),
            [AssetNotShared] = (403, "Asset Not Shared", "The well you are submitting for is no longer shared to your company.  Please contact dispatch to coordinate with your marketer"),
            [TicketNotFound] = (404, "Ticket Not Found", "The ticket requested could not be found"),
            [MissingFreightChargeEvent] = (400, "Missing Freight Charge Event", "You must provide at least one freight charge event"),
            [DemurrageEventMustHaveHours] = (400, "Demurrage Event Must Have Hours", "Freight charge demurrage event must have a positive number of elapsed hours"),
            [ResourceNotFound] = (404, "Resource Not Found", "The resource you're attempting to access cannot be found, or you do not have permission."),
            [ValidationFailed] = (400, "Validation Failed", "A validation failure has occurred.  Refer to detailed information."),
            [TrailerNumberTooLong] = (400, "Trailer Number Too Long", "The submitted ticket includes a trailer number which is longer than allowed."),
        };

        public int Code { get; }
        public int Status => Codes[Code].Status;
        public string[] Faults { get; }

        public ServiceError(int code, string detail, params string[] faults) : base(detail)
        {
            Code = code;
            Faults = faults;
        }

        /// <summary>The body as the app's DetailedInformationDTO reads it.</summary>
        public object Body => new
        {
            DetailedInformation = Message,
            ResponseCode = Code,
            ResponseCodeDescription = Codes[Code].Description,
            ResponseCodeDetail = Codes[Code].Detail,
            ValidationResult = Faults.Length == 0 ? null : new { Faults = Faults.Select(f => new { Message = f, Code }).ToArray() },
        };
    }
}
