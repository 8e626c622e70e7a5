/*
 * Holds a disagreement comment's type, text and UTC time, serialized to XML under the type name
 * DisagreementCommentModel. ToString joins type and text, e.g. "Seal:Broken".
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System;
using Newtonsoft.Json;

namespace SelveVia.Models
{
    [XmlType("DisagreementCommentModel")]
    public class DisagreementCommentModelShared
    {
        /// <summary>
        /// Any compiled use is an error; the property only forwards to Comments.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use Comments to match the CommentModel", error: true)]
        public string Comment
        {
            get { return this.Comments; }
            set { this.Comments = value; }
        }

        public string Comments { get; set; }

        public string DisagreementType { get; set; }

        public DateTime CommentTimeUtc { get; set; }

        public override string ToString()
        {
            return DisagreementType + ":" + Comments;
        }
    }
}
