/*
 * Copies a comment, its local date and time, and the same moment as ticks from a
 * LoadRequestCommentModel into a plain holder that raises no change notifications.
 */
using SelveVia.Models;
using System;

namespace SelveVia.ViewModels
{
    public class LoadRequestCommentViewModel
    {
        public string Comment { get; set; }
        public DateTime CommentDateTimeLocal { get; set; }
        public long CommentDateTimeLocalTicks { get; set; }

        /// <summary>
        /// The model is read without a null check.
        /// </summary>
        public void SetFrom(LoadRequestCommentModel model)
        {
            Comment = model.Comment;
            CommentDateTimeLocal = model.CommentDateTimeLocal;
            CommentDateTimeLocalTicks = model.CommentDateTimeLocalTicks;
        }
    }
}
