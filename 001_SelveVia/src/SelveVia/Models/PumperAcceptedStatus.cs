namespace SelveVia.Models
{
    public enum PumperAcceptedStatus
    {
        NoAction = 0, // inconvenient name but is very literally "NO ACTION"
        Accepted = 1,
        Rejected = 2,
    }
}
