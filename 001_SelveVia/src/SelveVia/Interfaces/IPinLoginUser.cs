/*
 * Obsolete PIN user contract with settable fields for key, PIN, company, driver name, contact
 * details, signature status, server id, default state, user type and active flag.
 */
using SelveVia.Models.Enums;
using System;
using SelveVia.Models;

namespace SelveVia.Interfaces
{
    /// <summary>
    /// The attribute has no error flag, so any use of this interface compiles with a warning that
    /// points to PinLoginUserBase.
    /// </summary>
    [Obsolete("Use PinLoginUserBase")]
    public interface IPinLoginUser
    {
        string UserKey { get; set;}
        string UserPin { get; set;}
        string CompanyName {get; set;}
        int CompanyId { get; set;}
        string DriverFirstName { get; set; }
        string DriverLastName { get; set; }
        string PhoneNumber { get; set; }
        string Version { get; set;}
        string Email { get; set;}
        bool HasSubmittedSignature { get; set;}
        int UserServerId { get; set; }
        int DefaultStateId { get; set; }
        UserType UserType { get; set; }
        bool IsActive { get; set; }
    }
}
