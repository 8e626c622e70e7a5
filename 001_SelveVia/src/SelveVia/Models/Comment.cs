/*
 * Adds CommentText as an obsolete alias that reads and writes Comments.
 */
using System;

namespace SelveVia.Models
{
    public class Comment : CommentModel
    {
        [Obsolete("Use Comments instead")]
        public string CommentText
        {
            get
            {
                return Comments;
            }
            set
            {
                Comments = value;
            }
        }
    }
}
