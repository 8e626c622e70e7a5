namespace SelveVia.Dto
{
    /// <summary>
    /// A comment sent with a ticket; the time is ISO 8601 UTC.
    /// </summary>
    public class CommentDTO
    {
        public string Comment { get; set; }

        public string CommentDateTimeUtc { get; set; }
    }
}
