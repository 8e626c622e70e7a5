/*
 * Review outcomes numbered from 1; a default zero matches no named member.
 */
namespace SelveVia.Dto
{
    public enum PumperReviewStatus
    {
        NotReviewed = 1,
        Reviewed = 2,
        ReviewedWithExceptions = 3
    }
}
