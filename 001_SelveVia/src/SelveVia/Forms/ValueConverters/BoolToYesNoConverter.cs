/*
 * Shows a bool as "Yes" or "No". Converting back, only the exact string "Yes" yields true, and a
 * non-bool input throws at the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SelveVia.Forms.ValueConverters
{
    public class BoolToYesNoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? "Yes" : "No";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (string)value == "Yes" ? true : false;
    }
}
