using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SelveVia.Models;

namespace WaterTicket.Models
{
    /// <summary>
    /// Data of the device that all its water-app users share: the registered company and the users.
    /// </summary>
    public class WaterTicketUserAgnosticData : TruckerUserAgnosticData
    {
        public override ICollection<PinLoginUserBase> PinLoginUsers => Users;

        /// <summary>
        /// Json.NET reads the users back as the base type; the water app keeps them as UserInfo.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            for (var i = 0; i < Users.Count; i++)
            {
                if (!(Users[i] is UserInfo))
                {
                    Users[i] = JsonConvert.DeserializeObject<UserInfo>(JsonConvert.SerializeObject(Users[i]));
                }
            }
        }
    }
}
