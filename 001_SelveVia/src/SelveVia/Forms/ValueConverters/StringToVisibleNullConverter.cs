/*
 * Returns true only for a string with non-whitespace content. Null, non-string values and blank
 * strings give false, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SelveVia.Forms.ValueConverters
{
    public class StringToVisibleNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrWhiteSpace((value as string)) ? false : true;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
