/*
 * Display languages; English is 0, so an unset value reads as English.
 */
namespace SelveVia.Views
{
    public enum Language
    {
        English = 0,
        Spanish = 1,
    }
}
