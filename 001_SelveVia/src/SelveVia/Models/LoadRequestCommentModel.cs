/*
 * Carries one comment on a load request: its id, text, author user id, and the comment time stored
 * both as DateTime values and as raw tick counts, in local and UTC form.
 */
using System;

namespace SelveVia.Models
{
    public class LoadRequestCommentModel
    {
        public int LoadRequestCommentId { get; set; }
        
        public string Comment { get; set; }

        public int LoadRequestId { get; set; }

        public int CommentUserId { get; set; }

        /// <summary>
        /// Each DateTime and its matching Ticks property are separate auto-properties. Setting one
        /// does not update the other, so callers must keep each pair in step.
        /// </summary>
        public DateTime CommentDateTimeLocal { get; set; }
        
        public long CommentDateTimeLocalTicks { get; set; }

        public DateTime CommentDateTimeUtc { get; set; }

        public long CommentDateTimeUtcTicks { get; set; }

        /// <summary>
        /// Marked obsolete as an error, so any call fails to compile. It copies all eight
        /// properties one by one.
        /// </summary>
        [Obsolete("Use the XmlManager to clone so we don't have to worry about modifying this method whenever new properties are added", true)]
        internal void SetFrom(LoadRequestCommentModel loadRequestComment)
        {
            LoadRequestCommentId = loadRequestComment.LoadRequestCommentId;
            Comment = loadRequestComment.Comment;
            LoadRequestId = loadRequestComment.LoadRequestId;
            CommentUserId = loadRequestComment.CommentUserId;
            CommentDateTimeLocal = loadRequestComment.CommentDateTimeLocal;
            CommentDateTimeLocalTicks = loadRequestComment.CommentDateTimeLocalTicks;
            CommentDateTimeUtc = loadRequestComment.CommentDateTimeUtc;
            CommentDateTimeUtcTicks = loadRequestComment.CommentDateTimeUtcTicks;
        }
    }
}
