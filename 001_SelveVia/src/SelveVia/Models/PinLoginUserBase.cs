/*
 * User model for PIN login that adds company, contact and status fields and keeps several old
 * property names as pass-through aliases for newer ones.
 */
using System;
using SelveVia.Interfaces;
using SelveVia.Models.Enums;

namespace SelveVia.Models
{
    public class PinLoginUserBase : UserBase, IPinLoginUser
    {
        /// <summary>
        /// Reads and writes go straight to ApiKey, so UserKey and ApiKey show one value; the same
        /// pattern holds for UserPin, DriverFirstName and DriverLastName.
        /// </summary>
        [Obsolete("Use ApiKey. Made Obsolete Dec 18 2019 for Pumper 14, Water 8, RTM 18")]
        public string UserKey
        {
            get
            {
                return ApiKey;
            }
            set
            {
                ApiKey = value;
            }
        }

        [Obsolete("Use PIN to help unify the user types")]
        public string UserPin
        {
            get
            {
                return PIN;
            }
            set
            {
                PIN = value;
            }
        }

        public string CompanyName { get; set; }

        [Obsolete("Use FirstName to help unify the user types")]
        public string DriverFirstName
        {
            get
            {
                return FirstName;
            }
            set
            {
                FirstName = value;
            }
        }

        [Obsolete("Use LastName to help unify the user types")]
        public string DriverLastName
        {
            get
            {
                return LastName;
            }
            set
            {
                LastName = value;
            }
        }

        public string Version { get; set; }
        public string Email { get; set; }
        public bool HasSubmittedSignature { get; set; }
        /// <summary>
        /// A new user starts with DefaultStateId -1 and IsActive true, rather than the type
        /// defaults of 0 and false.
        /// </summary>
        public int DefaultStateId { get; set; } = -1;
        public bool IsActive { get; set; } = true;

        public string PhoneNumber { get; set; }

        public UserType UserType { get; set; }

        /// <summary>
        /// Uses the DriverFirstName and DriverLastName aliases, which resolve to FirstName and
        /// LastName; a null name or email prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return $"{DriverFirstName} {DriverLastName} id {UserServerId} for {CompanyName} with email {Email}";
        }
    }  
}
