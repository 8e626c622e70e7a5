/*
 * Records a manual seal event at a well and tank: creation time in local and UTC form, send
 * status, comments, and a list of seal entries that starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace SelveVia.Models
{
    public class ManualSealEventModel
    {
        public int ServerKey { get; set; }

        public bool Sent { get; set; }

        public DateTime DateSent { get; set; }

        public DateTime CreationDateTimeLocal { get; set; }

        public DateTime CreationDateTimeUtc { get; set; }

        public int WellId { get; set; }

        public int TankId { get; set; }

        public List<SealEventSealModel> SealEvents { get; set; } = new List<SealEventSealModel>();

        public string Comments { get; set; }
    }
}
