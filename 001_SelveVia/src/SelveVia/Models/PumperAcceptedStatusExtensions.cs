/*
 * Converts a pumper review status into the matching accepted status and turns an accepted status
 * into display text. NotReviewed becomes NoAction and then "Not Reviewed", Reviewed becomes
 * Accepted and "Reviewed", and ReviewedWithExceptions becomes Rejected and "Reviewed with
 * Exceptions".
 */
using System;
using SelveVia.Dto;

namespace SelveVia.Models
{
    public static class PumperAcceptedStatusExtensions
    {
        public static PumperAcceptedStatus ToPumperAcceptedStatus(this PumperReviewStatus value)
        {
            switch (value)
            {
                case PumperReviewStatus.NotReviewed:
                    return PumperAcceptedStatus.NoAction;
                case PumperReviewStatus.Reviewed:
                    return PumperAcceptedStatus.Accepted;
                case PumperReviewStatus.ReviewedWithExceptions:
                    return PumperAcceptedStatus.Rejected;
                // Any other value, such as an arbitrary int cast to the enum, throws
                // NotImplementedException with both its name and its integer value in the message.
                default:
                    throw new NotImplementedException($"Status of {value} as int {(int) value}");
            }
        }

        public static string GetFriendlyName(this PumperAcceptedStatus status)
        {
            switch (status)
            {
                case PumperAcceptedStatus.NoAction:
                    return "Not Reviewed";
                case PumperAcceptedStatus.Accepted:
                    return "Reviewed";
                case PumperAcceptedStatus.Rejected:
                    return "Reviewed with Exceptions";
                default:
                    throw new NotImplementedException($"Status of {status} as int {(int) status}");
            }
        }
    }
}
