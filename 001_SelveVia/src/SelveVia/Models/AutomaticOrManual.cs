/*
 * Automatic-or-manual choice; Automatic is 0, the reverse of RecordMode, where Manual is 0.
 */
namespace SelveVia.Models
{
    public enum AutomaticOrManual
    {
        Automatic = 0,
        Manual = 1
    }
}
