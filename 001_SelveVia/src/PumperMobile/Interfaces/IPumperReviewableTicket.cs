/*
 * Describes a ticket that a pumper can review, extending the image-holding ticket contract with
 * the reviewer's name, local-time details, acceptance status and review timestamp. The review-sent
 * state can only be read through HasReviewBeenSent, which has no setter. It is changed only
 * through MarkReviewAsSent and MarkReviewAsUnsent, so implementers keep that flag behind the two
 * methods.
 */
using System;
using SelveVia.Models;
using SelveVia.Models.Interfaces;

namespace PumperMobile.Interfaces
{
    public interface IPumperReviewableTicket : IImageContainingTicket
    {
        long TicketSaveTimeUtcTicks { get; }

        long TimeZoneOffset { get; }

        string PumperReviewLocalTimeAbbreviation { get; set; }

        string PumperReviewLocalTimeDescription { get; set; }

        long PumperReviewLocalTimeOffset { get; set; }

        PumperAcceptedStatus PumperAcceptedStatus { get; set; }

        bool IsPumperReviewBeforeGauge { get; set; }

        bool HasReviewBeenSent { get; }

        string PumperFirstName { get; set; }

        string PumperLastName { get; set; }

        string DriverPhoneNumber { get; set; }

        AssetNameSnapshot AssetSnapShot { get; }

        DateTime? PumperReviewDateTimeUtc { get; set; }

        string SelveViaTicketNumber { get; }

        bool IsCorrection { get; }

        bool IsPaper { get; }

        void MarkReviewAsSent();

        void MarkReviewAsUnsent();

        void RemoveNewComments();
    }
}
