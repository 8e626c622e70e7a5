/*
 * Converts between nullable decimals and text for Xamarin.Forms bindings. FixedDecimals sets the
 * precision both ways. A positive value pads and rounds display text to that many places. Zero
 * shows only the whole-number part. Null leaves the default decimal formatting. ConvertBack parses
 * the text and cuts it to the same precision, truncating rather than rounding.
 */
namespace SelveVia.ValueConverters
{
    using System;
    using System.Globalization;
    using Math;
    using Xamarin.Forms;

    public class NullableDecimalToStringConverter : IValueConverter
    {
        public int? FixedDecimals { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string retVal = null;
            if (value != null)
            {
                decimal? decimalValue = (decimal?)value;
                if (decimalValue.HasValue)
                {
                    if (this.FixedDecimals > 0)
                    {
                        // With FixedDecimals 2 the format is "0.00", so 3.456 shows as "3.46" and
                        // 5 shows as "5.00".
                        string formatter = "0." + new string('0', this.FixedDecimals.Value);
                        retVal = decimalValue.Value.ToString(formatter);
                        return retVal;
                    }

                    if (this.FixedDecimals == 0)
                    {
                        long longValue = 0;
                        try
                        {
                            // The cast truncates toward zero, so 7.9 gives 7 and -7.9 gives -7. A
                            // value outside the long range throws, the empty catch swallows it,
                            // and the text is "0".
                            longValue = (long)decimalValue.Value;
                        }
                        catch
                        {
                        }

                        return longValue.ToString();
                    }

                    // Reached when FixedDecimals is null or negative, so the decimal's own default
                    // text is used.
                    retVal = decimalValue.Value.ToString();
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

                decimal decimalValue = 0;
                if (decimal.TryParse(text, out decimalValue))
                {
                    if (this.FixedDecimals == 0)
                    {
                        // Casting through long drops the fraction, so parsed "12.7" returns 12.
                        return (decimal)(long)decimalValue;
                    }

                    if (this.FixedDecimals > 0)
                    {
                        try
                        {
                            // Math.Pow works in double, so the result is rounded to an int to get
                            // an exact power of ten, for example 100 for two places.
                            int factor = MathHelper.RoundToInt(System.Math.Pow(10, this.FixedDecimals.Value));
                            // Worked example with factor 100: 1.239 becomes 123.9, is truncated to
                            // 123, and is divided back to 1.23.
                            decimal cutDecimal = (long)(decimalValue * factor) / (decimal)factor;
                            return cutDecimal;
                        }
                        catch (System.OverflowException)
                        {
                            // If the scaled value does not fit in a long, the parsed value is
                            // returned without cutting.
                            return decimalValue;
                        }
                    }

                    return decimalValue;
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
