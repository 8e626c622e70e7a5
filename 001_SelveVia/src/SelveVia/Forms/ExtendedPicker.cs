/*
 * Keeps a picker's background and text colors in step with its enabled state. The constructor
 * applies the enabled colors from Styling, and a PropertyChanged handler swaps between the enabled
 * and disabled color pairs whenever IsEnabled changes.
 */
using System.ComponentModel;
using Xamarin.Forms;

//A small extension of the picker class that handles styling the controls background according to its enabled property.
namespace SelveVia.Forms
{
    public class ExtendedPicker : Picker
    {
        public ExtendedPicker()
        {
            PropertyChanged += HandlePropertyChanged;
            // The handler reacts only to later IsEnabled changes, so these initial colors assume
            // the default enabled state.
            BackgroundColor = Styling.EnabledEntryAndPickerBackgroundColor;
            TextColor = Styling.EnabledEntryAndPickerTextColor;
        }

        void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Colors are read from Styling at each toggle, so a theme change shows up only on the
            // next IsEnabled change.
            if (e.PropertyName == "IsEnabled")
            {
                if (IsEnabled)
                {
                    BackgroundColor = Styling.EnabledEntryAndPickerBackgroundColor;
                    TextColor = Styling.EnabledEntryAndPickerTextColor;
                }
                else
                {
                    BackgroundColor = Styling.DisabledEntryAndPickerBackgroundColor;
                    TextColor = Styling.DisabledEntryAndPickerTextColor;
                }
            }
        }
    }
}
