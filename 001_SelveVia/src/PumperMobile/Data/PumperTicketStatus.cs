/*
 * Pumper ticket states; zero is Unknown, the default for unset values.
 */
namespace PumperMobile.Data
{
    public enum PumperTicketStatus
    {
        Unknown = 0,
        Voided = 1,
        Corrected = 2,
        Bought = 3,
        Rejected = 4,
        Accepted = 5,
        Paper = 6
    }
}
