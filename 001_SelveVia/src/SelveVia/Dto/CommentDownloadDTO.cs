using SelveVia.Dto.Enums;

namespace SelveVia.Dto
{
    /// <summary>
    /// A comment of a ticket as the server sends it back, of any comment type.
    /// </summary>
    public class CommentDownloadDTO
    {
        public string Comments { get; set; }

        public ServerCommentType CommentType { get; set; }

        public string DisagreementCategory { get; set; }

        public string CommentDateTimeUtc { get; set; }

        public int? UserId { get; set; }
    }
}
