/*
 * Builds a search bar whose theme colors are read from Styling once, at construction. iOS gets
 * fixed black text and a gray placeholder, while other systems get the theme's label and
 * placeholder colors. It also sets a 40-unit height and a localized placeholder.
 */
using SelveVia.Forms.Views;
using Xamarin.Forms;
using SelveVia.Managers;
using SelveVia.Interfaces;

namespace SelveVia.Forms
{
    public class StyledSearchBar : SearchBar
    {
        public StyledSearchBar()
        {
            CancelButtonColor = Styling.ButtonTextColor;
            BackgroundColor = Styling.PageBackgroundColor;
            if (Container.Get<IDevice>().OperatingSystem != "iOS")
            {
                TextColor = Styling.LabelTextColor;
                PlaceholderColor = Styling.EnabledEntryAndPickerPlaceholderColor;
            }
            else
            {
                TextColor = Styling.IosSearchBarTextColor;
                PlaceholderColor = Styling.IosSearchBarPlaceHolderColor;
            }
            HeightRequest = 40;
            Placeholder = Strings.Get("T_TapToSearch");
        }
    }
}
