/*
 * FullPage is 0 and Popup is 1, but this is a distinct type from PageStyle, so converting needs a
 * cast.
 */
namespace SelveVia.Views
{
    public enum FullPageOrPopup
    {
        FullPage = 0,
        Popup = 1
    }
}
