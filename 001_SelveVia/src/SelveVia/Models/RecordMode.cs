/*
 * How a record was made; Manual is 0 here, whereas Automatic is 0 in AutomaticOrManual.
 */
namespace SelveVia.Models
{
    public enum RecordMode
    {
        Manual = 0,
        Automatic = 1,
        AutomaticModifiedManually = 2
    }
}
