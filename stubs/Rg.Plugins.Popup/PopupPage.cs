// Stand-in for Rg.Plugins.Popup's PopupPage: a content page shown above the current page through
// PopupNavigation. A tap on the background (SendBackgroundClick, from the host) raises
// BackgroundClicked and then closes the page when CloseWhenBackgroundIsClicked.
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public event EventHandler BackgroundClicked;

        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>A tap outside the popup's content.</summary>
        public async void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (CloseWhenBackgroundIsClicked && PopupNavigation.Instance.PopupStack.Contains(this))
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
        }
    }
}
