using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// Base of the view models of whole screens, which give the screen its background colour.
    /// </summary>
    public abstract class ScreenViewModelBase : ViewModel
    {
        public abstract Color PageBackgroundColor { get; }
    }
}
