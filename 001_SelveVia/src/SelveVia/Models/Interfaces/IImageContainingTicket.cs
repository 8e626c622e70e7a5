using System.Collections.Generic;

namespace SelveVia.Models.Interfaces
{
    /// <summary>
    /// IsSent and SelveViaTicketNumber are read-only; the returned image list itself can still be
    /// changed.
    /// </summary>
    public interface IImageContainingTicket
    {
        bool IsSent { get; }
        string SelveViaTicketNumber { get; }
        List<TicketImageModel> AssociatedImages { get; }
    }
}
