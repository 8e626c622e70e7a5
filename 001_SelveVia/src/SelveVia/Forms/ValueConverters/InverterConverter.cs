using System;
using System.Globalization;
using Xamarin.Forms;

namespace SelveVia.Forms.ValueConverters
{
    /// <summary>
    /// Inverts a bool in both directions, so a view can be shown while a flag is false. A null
    /// value counts as false and gives true.
    /// </summary>
    public class InverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value as bool? ?? false);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value as bool? ?? false);
    }
}
