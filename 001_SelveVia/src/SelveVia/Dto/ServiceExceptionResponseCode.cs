/*
 * Lists error codes the service can report, each with a short Description title and a longer
 * DetailedDescription message. Codes are grouped by numeric range. 0 to 14 cover account, device
 * and login problems, the 1000s asset and ticket download, the 2000s gauger tickets, and the 3000s
 * reviews, subscriptions and load requests. The 4000s cover freight charges and passwords, the
 * 9000s resource and validation errors, and 10001 trailer numbers. Several 3000-range members take
 * their value implicitly, so their numbers depend on their position.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SelveVia.Dto
{
    /// <summary>
    /// UnknownException is zero, so a default value reads as UnknownException.
    /// </summary>
    public enum ServiceExceptionResponseCode
    {
        [Description("Unknown Exception")]
        [DetailedDescription("An Unknown Exception has ocurred.")]
        UnknownException = 0,

        /// <summary>
        /// Disabled and Unauthorized both direct the user to support.
        /// </summary>
        [Description("Disabled")]
        [DetailedDescription("Your account has been disabled.  Please contact support on (555) 010-0199 or at support@helpdesk.example")]
        Disabled = 1,

        [Description("Unauthorized")]
        [DetailedDescription("You are not currently authorized.  Please contact support on (555) 010-0199 or at support@helpdesk.example")]
        Unauthorized = 2,

        /// <summary>
        /// The message asks the user to fix the device clock, because the allowed drift was
        /// exceeded.
        /// </summary>
        [Description("Timestamp Mismatch")]
        [DetailedDescription("Time mismatch between your device and the server is greater than the allowed threshold.  Action is unauthorized.  Please adjust your device's current time.")]
        TimestampMismatch = 3,

        [Description("Forbidden")]
        [DetailedDescription("You are forbidden to access this service.")]
        Forbidden = 4,

        /// <summary>
        /// InvalidLogin covers a bad email or password; FailedLoginAttemptsLimitReached, 6,
        /// describes a temporary lock.
        /// </summary>
        [Description("Invalid Login")]
        [DetailedDescription("The email or password entered is not valid.")]
        InvalidLogin = 5,

        [Description("Failed Login Attempts Limit Reached")]
        [DetailedDescription("The number of failed login attempts limit has been reached.  Your account has been temporarily locked.  Please try again in 5 minutes.  Should you have questions, contact dispatch or Selvevia support.")]
        FailedLoginAttemptsLimitReached = 6,

        /// <summary>
        /// One code covers invalid, expired and already-used auth codes alike, so the code alone
        /// cannot tell them apart.
        /// </summary>
        [Description("Invalid Auth Code")]
        [DetailedDescription("The Authorization Code provided is either invalid, expired, or already used.")]
        InvalidAuthCode = 7,

        /// <summary>
        /// Codes 8 to 10 concern missing or malformed request headers.
        /// </summary>
        [Description("Application Header Required")]
        [DetailedDescription("Application key is required to access the service")]
        ApplicationHeaderRequired = 8,

        [Description("Invalid Device Header")]
        [DetailedDescription("Invalid Device header format")]
        InvalidDeviceHeader = 9,

        [Description("Missing User or Device Authentication Header")]
        [DetailedDescription("You must supply a user or device authentication header to access the service")]
        MissingAuthenticationHeader = 10,

        /// <summary>
        /// Codes 11 and 12 reject registrations for companies that lack a given mobile product.
        /// </summary>
        [Description("Company does not support IxleRia Mobile registrations")]
        [DetailedDescription("The company you are registering with does not support IxleRia Mobile registrations.")]
        CompanyDoesNotSupportIxleRiaMobileRegistrations = 11,

        [Description("Company does not support Water Ticket Mobile registrations")]
        [DetailedDescription("The company you are registering with does not support Water Ticket Mobile registrations.")]
        CompanyDoesNotSupportWaterTicketMobileRegistrations = 12,

        /// <summary>
        /// An expired password gets its own code, 13, separate from InvalidLogin's 5.
        /// </summary>
        [Description("Failed Login Expired Password")]
        [DetailedDescription("The email entered has an expired password. Please reset your password.")]
        FailedLoginExpiredPassword = 13,

        [Description("Invalid User Request")]
        [DetailedDescription("Your user is no longer active on this device.  Please contact dispatch or Selvevia support.")]
        InvalidUserRequest = 14,

        //Asset
        [Description("Oil Not Enabled")]
        [DetailedDescription("Your oil hauling service has not been enabled.  Please contact support at (555) 010-0199 or by email at support@helpdesk.example")]
        OilNotEnabled = 1000,

        /// <summary>
        /// The 1000 range continues here at 1001; OilNotEnabled above holds 1000.
        /// </summary>
        [Description("Asset Not Shared")]
        [DetailedDescription("The well you are submitting for is no longer shared to your company.  Please contact dispatch to coordinate with your marketer")]
        AssetNotShared = 1001,

        [Description("Unauthorized Resource Access")]
        [DetailedDescription("You are unauthorized to access the resource you specified.")]
        UnauthorizedResourceAccess = 1003,

        /// <summary>
        /// Codes 1004 to 1008 explain why a ticket download was refused or could not find its
        /// ticket.
        /// </summary>
        [Description("Cannot Download Ticket")]
        [DetailedDescription("The user requesting the ticket is the same user who created the ticket and cannot download it again.")]
        CannotDownloadTicketSameUser = 1004,

        [Description("Ticket Not Found")]
        [DetailedDescription("The ticket requested could not be found")]
        TicketNotFound = 1005,

        [Description("Ticket Already Transferred")]
        [DetailedDescription("The ticket requested has already been transferred")]
        TicketAlreadyTransferred = 1006,

        [Description("Cannot Download Ticket - Voided or Corrected")]
        [DetailedDescription("The ticket requested has been voided or corrected and cannot be downloaded")]
        CannotDownloadTicketVoidedOrCorrected = 1007,

        [Description("Cannot Download Ticket - Outside of Area")]
        [DetailedDescription("The requested ticket is outside your assigned wells via geographic filtering.")]
        CannotDownloadTicketOutsideOfArea = 1008,

        /// <summary>
        /// The gauger ticket codes start a separate 2000 range.
        /// </summary>
        [Description("Can Not Edit Gauger Ticket")]
        [DetailedDescription("The gauger ticket specified cannot be edited because its associated load request has already been fullfilled.")]
        GaugerTicketAssociatedWithFullfilledLoadRequest = 2000,

        [Description("Gauger Ticket Does Not Exist")]
        [DetailedDescription("The gauger ticket you requested does not exist")]
        GaugerTicketDoesNotExist = 2001,

        /// <summary>
        /// DuplicatePumperReview, 3000, is returned when a review already exists for the ticket.
        /// </summary>
        [Description("Duplicate Pumper Review")]
        [DetailedDescription("A pumper review already exists for the Ticket specified.")]
        DuplicatePumperReview = 3000,

        /// <summary>
        /// 3001 and 3002 are mirror codes for unsubscribing twice or subscribing twice.
        /// </summary>
        [Description("Already Unsubscribed")]
        [DetailedDescription("Already unsubscribed to this resource.")]
        AlreadyUnsubscribed = 3001,

        [Description("Already Subscribed")]
        [DetailedDescription("Already subscribed to this resource.")]
        AlreadySubscribed = 3002,

        /// <summary>
        /// 3003 is the last explicit value in this range; the members below count up from it.
        /// </summary>
        [Description("Load Request Already Assigned To Driver")]
        [DetailedDescription("The load request has already been assigned to a driver and cannot be cancelled.")]
        LoadRequestAlreadyAssignedToDriver = 3003,

        /// <summary>
        /// Implicit value 3004, one more than LoadRequestAlreadyAssignedToDriver.
        /// </summary>
        [Description("Load Request Out Of Date")]
        [DetailedDescription("This load request has been updated since your last sync. You need to sync again to make changes to this load request.")]
        LoadRequestOutOfDate,

        /// <summary>
        /// Implicit value 3005.
        /// </summary>
        [Description("Missing load request comment user ID")]
        [DetailedDescription("This load request was sent with a missing user ID for the comment.")]
        InvalidCommentUserId,

        /// <summary>
        /// Implicit value 3006; its message says a review needs a ticket number.
        /// </summary>
        [Description("Missing ticket number on review")]
        [DetailedDescription("Submitting a review requires a ticket number specifying the ticket to be reviewed")]
        MissingTicketNumber,

        /// <summary>
        /// Implicit value 3007.
        /// </summary>
        [Description("LoadRequestAlreadyAssignedToDriver Request Not Found")]
        [DetailedDescription("Could not find this load request")]
        MissingLoadRequest,

        /// <summary>
        /// Implicit values are 3008 here and 3009 below; inserting a member above shifts both.
        /// </summary>
        [Description("Source Well no longer shared")]
        [DetailedDescription("The selected source well is no longer shared to the selected trucking company")]
        SourceWellNoLongerSharedToTrucker,

        [Description("Well no longer shared")]
        [DetailedDescription("The selected destination well is no longer shared to the selected trucking company")]
        DestinationWellNoLongerSharedToTrucker,

        /// <summary>
        /// Explicit numbering resumes at 4000, so the implicit run above ends at 3009.
        /// </summary>
        [Description("Missing Freight Charge Event")]
        [DetailedDescription("You must provide at least one freight charge event")]
        MissingFreightChargeEvent = 4000,

        /// <summary>
        /// The message requires a positive hour count for demurrage events, so zero hours fails
        /// too.
        /// </summary>
        [Description("Demurrage Event Must Have Hours")]
        [DetailedDescription("Freight charge demurrage event must have a positive number of elapsed hours")]
        DemurrageEventMustHaveHours = 4001,

        /// <summary>
        /// Password codes run 4051 to 4055, after the two freight charge codes.
        /// </summary>
        [Description("Wrong Username/Password")]
        [DetailedDescription("The submitted username or password is incorrect.")]
        WrongUsernameOrPassword = 4051,

        [Description("Password Required")]
        [DetailedDescription("The submitted password is blank - a password is required.")]
        BlankPassword = 4052,

        /// <summary>
        /// The message gives a length over 8 and at most 20, so by its wording 9 to 20 characters
        /// pass.
        /// </summary>
        [Description("Password Length Error")]
        [DetailedDescription("Password must be greater than 8 characters and 20 characters or less in length.")]
        PasswordLength = 4053,

        /// <summary>
        /// The format message asks for at least one upper case letter, one lower case letter, one
        /// digit and one special character.
        /// </summary>
        [Description("Password Format Error")]
        [DetailedDescription("Passwords must have 1 upper case, 1 lower case, 1 numeric digit, and 1 special character.")]
        PasswordFormat = 4054,

        [Description("Password Reuse Error")]
        [DetailedDescription("Your password is a duplicate with a password used in the last 6 months, please submit a new password.")]
        PasswordReuse = 4055,

        //Resource Exception
        [Description("Resource Not Found")]
        [DetailedDescription("The resource you're attempting to access cannot be found, or you do not have permission.")]
        ResourceNotFound = 9000,

        /// <summary>
        /// In the 9000 range, ResourceNotFound above is 9000 and validation failure is 9001.
        /// </summary>
        [Description("Validation Failed")]
        [DetailedDescription("A validation failure has occurred.  Refer to detailed information.")]
        ValidationFailed = 9001,

        /// <summary>
        /// A ticket cannot split from a voided parent; code 9002.
        /// </summary>
        [Description("Parent Ticket Voided")]
        [DetailedDescription("The ticket specified as a parent has been voided, so this ticket cannot split from it")]
        ParentTicketVoided = 9002,

        /// <summary>
        /// The highest code, 10001, stands alone in its range.
        /// </summary>
        [Description("Trailer Number Too Long")]
        [DetailedDescription("The submitted ticket includes a trailer number which is longer than allowed.")]
        TrailerNumberTooLong = 10001
    }
}
