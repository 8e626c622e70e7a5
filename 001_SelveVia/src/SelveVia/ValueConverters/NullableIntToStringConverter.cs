/*
 * Converts nullable ints to text and back for bindings. A null value displays as null text. Empty
 * or unparseable text converts back to null instead of raising an error, so a cleared entry field
 * means no value.
 */
namespace SelveVia.ValueConverters
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    public class NullableIntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string retVal = null;
            if (value != null)
            {
                int? intValue = (int?)value;
                if (intValue.HasValue)
                {
                    retVal = intValue.Value.ToString();
                }
            }

            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }

                int intValue = 0;
                // TryParse fails on text such as "1.5" and on numbers outside the int range. In
                // both cases the result is null.
                if (int.TryParse(text, out intValue))
                {
                    return intValue;
                }
                else
                {
                    return null;
                }
            }

            return null;
        }
    }
}
