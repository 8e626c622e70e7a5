/*
 * Plain holder for a comment's text and title, with no change notification.
 */
namespace SelveVia.ViewModels
{
    public class CommentDetailViewModel
    {
        public string Comments { get; set; }
        public string Title { get; set; }
    }
}
