/*
 * Records whether a login succeeded and when. The TimeSpan stamp is hidden from XML and JSON and
 * is sent as a tick count instead.
 */
using System;
using Newtonsoft.Json;

namespace SelveVia.Models
{
    public class LoginAttempt
    {
        public bool WasLoginSuccessful { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public TimeSpan SystemTimeStamp { get; set; }


        /// <summary>
        /// XML writes the ticks under the element name SystemTimeStamp, and JSON writes them as
        /// SystemTimeStampTicks.
        /// </summary>
        [System.Xml.Serialization.XmlElement("SystemTimeStamp")]
        public long SystemTimeStampTicks
        {
            get { return SystemTimeStamp.Ticks; }
            set { SystemTimeStamp = new TimeSpan(value); }
        }
    }
}
