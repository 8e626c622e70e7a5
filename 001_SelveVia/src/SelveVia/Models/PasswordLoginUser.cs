using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace SelveVia.Models
{
    /// <summary>
    /// The api uses this same name so it can be used to compare usernames in memory and make sure the user does not change
    /// This is for User name + Password login
    /// This model is also used for storing the user credentials in memory and storing them as a file
    /// </summary>
    public class PasswordLoginUser : UserBase
    {
        /// <summary>
        /// This file is stored on the device, so the password is kept here exactly as entered.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }

        [Obsolete("Use UserServerId to help unify the user types")]
        public int ServerUserKey
        {
            // Another name for UserServerId, so both names always read and write the same value.
            get
            {
                return UserServerId;
            }
            set
            {
                UserServerId = value;
            }
        }

        public string PhoneNumber { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public string PasswordHash => Container.Get<SelveVia.Interfaces.IEncrypter>().EncryptStringToSha1(Password);
    }
}
