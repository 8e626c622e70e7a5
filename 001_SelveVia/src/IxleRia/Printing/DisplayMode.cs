/*
 * Ticket display modes numbered 0 to 5, with delivery-only building as 0.
 */
namespace IxleRia.Printing
{
    public enum DisplayMode
    {
        BuildingTicketDeliveryOnly = 0,
        BuildingFullTicket = 1,
        ReviewingTicket = 2,
        NoEdit = 3,
        CorrectingTicket = 4,
        Inline = 5,
    }
}
