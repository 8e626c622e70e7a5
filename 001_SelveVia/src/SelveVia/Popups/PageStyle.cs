namespace SelveVia.Popups
{
    /// <summary>
    /// Same numbers as FullPageOrPopup in SelveVia.Views.
    /// </summary>
    public enum PageStyle
    {
        FullPage = 0,
        Popup = 1
    }
}
