/*
 * Holds one comment with its server type, disagreement category, UTC time, optional user id and
 * sent flag.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SelveVia.Models
{
    [DebuggerDisplay("{" + nameof(CommentType) + "}" + ":" + "{" + nameof(Comments) + "}")]
    public class CommentModel
    {
        public string Comments { get; set; }

        public Dto.Enums.ServerCommentType CommentType { get; set; }

        public string DisagreementCategory { get; set; }

		public DateTime CommentTimeUtc { get; set; }

        public int? UserId { get; set; }

        /// <summary>
        /// Left out of JSON and XML output, so it reads false after the model is saved and loaded
        /// again.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsNewlyCreatedComment { get; set; }

		public bool HasCommentBeenSent { get; set; }
    }
}
