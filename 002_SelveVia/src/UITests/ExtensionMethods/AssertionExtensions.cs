/*
 * Adds string and number checks for UI text. A date check accepts several month/day/year
 * renderings, or a parsed time within 60 seconds. A text comparison ignores line wrapping. A
 * numeric check compares two values after formatting both the same way. Mismatches throw
 * System.Exception with both values in the message; the StringAssertions overloads just hand their
 * Subject to these helpers.
 */
using FluentAssertions;
using FluentAssertions.Primitives;
using SelveVia.Models;
using System;
using System.Linq;

namespace SelveVia.UITests.ExtensionMethods
{
    public static class AssertionExtensions
    {
        /// <summary>
        /// Passes when the subject equals the date in one of eight renderings, or else parses to
        /// within a minute of it.
        /// </summary>
        public static void BeEquivalentToDate(this StringAssertions stringAssertions, DateTime date)
        {
            string dateString = stringAssertions.Subject;
            // A subject ending in 'T' loses its last word but keeps the space before it. So
            // "1/5/2024 10:30 AM XT" becomes "1/5/2024 10:30 AM ", which no exact format matches,
            // leaving the decision to parsing.
            if (dateString.Last<char>() == 'T')
            {
                // Cuts one character per pass until a space is reached; the Length check comes
                // first and guards Last().
                while (dateString.Length > 0 && dateString.Last<char>() != ' ')
                {
                    dateString = dateString.Substring(0, dateString.Length - 1);
                }
            }

            //mm/dd/yyyy
            string mmDDYYYY = date.ToString("MM/d/yyyy");
            // The formats cover padded or unpadded month and day, with or without 12-hour time.
            // For 5 Jan 2024 14:30 they give, for example, "01/05/2024", "1/5/2024" and "1/05/2024
            // 02:30 PM". Separators and AM/PM follow the current culture.
            string mmddyyyy = date.ToString("MM/dd/yyyy");
            //m/d/yyyy
            string mDYYYY = date.ToString("M/d/yyyy");
            string mddyyyy = date.ToString("M/dd/yyyy");
            //mm/dd/yyyy hh:mm tt
            string mmDDYYYYhhmmtt = date.ToString("MM/d/yyyy hh:mm tt");
            string mmddyyyyhhmmtt = date.ToString("MM/dd/yyyy hh:mm tt");
            //m/d/yyyy hh:mm tt
            string mDYYYYhhmmtt = date.ToString("M/d/yyyy hh:mm tt");
            string mddYYYYhhmmtt = date.ToString("M/dd/yyyy hh:mm tt");

            if (mmDDYYYY != dateString && mmddyyyy != dateString &&
                mDYYYY != dateString && mddyyyy != dateString &&
                mmDDYYYYhhmmtt != dateString && mmddyyyyhhmmtt != dateString &&
                mDYYYYhhmmtt != dateString && mddYYYYhhmmtt != dateString)
            {
                // With no exact match, the subject is parsed in the current culture and compared
                // by absolute difference. Against 10:30:00, a subject of 10:30:45 passes and
                // 10:31:00 fails.
                var dateDelta = Convert.ToDateTime(dateString) - date;
                if (dateDelta.Duration() >= TimeSpan.FromSeconds(60)) //Only throw exception if the time difference is greater than 60 seconds
                {
                    throw new Exception($"Expected {stringAssertions.Subject} but got {date.ToString()}");
                }
            }
        }
        public static void BeNoLineWrap(this StringAssertions value, string expectedValue, string errorMessage)
        {
            value.Subject.BeNoLineWrapInternal(expectedValue, errorMessage);
        }

        /// <summary>
        /// Line breaks become a space when the expected text holds a space, and are removed
        /// otherwise. So actual "Load\r\nRequest" matches both "Load Request" and "LoadRequest".
        /// The final comparison is ordinal.
        /// </summary>
        public static void BeNoLineWrapInternal(this string value, string expectedValue, string errorMessage)
        {

            var containsWhiteSpaceExpectedValue = expectedValue?.Contains(" ");
            string subject;
            if (value != null)
            {
                // If any "\r\n" pair is present, only those pairs are replaced and lone "\n"
                // characters stay.
                if (value.Contains("\r\n")) 
                { 
                    subject = containsWhiteSpaceExpectedValue == true ? value.Replace("\r\n", " ") : value.Replace("\r\n", ""); 
                }
                else 
                { 
                    subject = containsWhiteSpaceExpectedValue == true ? value.Replace("\n", " ") : value.Replace("\n", ""); 
                }
            }
            else
            {
                // A null value is accepted only when the expected text is also null.
                subject = expectedValue == null ? null : throw new ArgumentNullException("Should Value passed in is null");
            }
                

            // "\n\r" is checked separately from "\r\n"; expected text with "\r\n" falls into the
            // first branch and is normalized the same way as the actual value.
            var containsReturnAndWhiteSpace = expectedValue?.Contains("\n");
            var containsReturnAndNoWhiteSpace = expectedValue?.Contains("\n\r");
            string passedInExceptedStringValue;

            // Expected text is normalized by the same space rule as the value: its "\r\n" pairs,
            // or if none its "\n" characters.
            if (containsReturnAndWhiteSpace == true && containsReturnAndNoWhiteSpace == false)
            {
                passedInExceptedStringValue = expectedValue?.Replace(expectedValue.Contains("\r\n") ? "\r\n" : "\n", containsWhiteSpaceExpectedValue == true ? " " : "");
            }
            else if (containsReturnAndNoWhiteSpace == true)
            {
                // "\n\r" always becomes a space, whether or not the expected text has one.
                passedInExceptedStringValue = expectedValue?.Replace("\n\r", " ");
            }
            else if (containsReturnAndWhiteSpace == false)
            {
                passedInExceptedStringValue = expectedValue;
            }
            else
            {
                // Reached only when the expected text is null.
                passedInExceptedStringValue = value == null ? null : throw new ArgumentNullException("Be Value passed in is null");
            }

            if (subject != passedInExceptedStringValue)
            {
                throw new Exception($"Expected {passedInExceptedStringValue} but got {subject}" + "||" + errorMessage);
            }
        }

        public static void BeNoLineWrap(this StringAssertions value, string expectedValue)
        {
            value.BeNoLineWrap(expectedValue, "Default Error Message");
        }

        /// <summary>
        /// value[0] is the number as text and value[1] a .NET numeric format string. The check is
        /// skipped when either the expected text or value[0] is null.
        /// </summary>
        public static void ShouldBeDecimal(this string[] value, string expectedValue)
        {
            if (expectedValue != null && value[0] != null)
            {
                double expectedDoubleValue = Convert.ToDouble(expectedValue); //Sometimes the value I am passing in will be a string
                value.ShouldBeDecimal(expectedDoubleValue);
            }
        }

        public static void ShouldBeDecimal(this string[] value, decimal? expectedValue)
        {
            if (expectedValue.HasValue && value[0] != null)
            {
                double expectedDoubleValue = Convert.ToDouble(expectedValue);
                value.ShouldBeDecimal(expectedDoubleValue);
            }
        }

        /// <summary>
        /// Both sides are rounded by the same format. So {"12.346", "F2"} passes against 12.35
        /// (both give "12.35") and fails against 12.34.
        /// </summary>
        public static void ShouldBeDecimal(this string[] value, double expectedValue)
        {
            string format = value[1];
            string actual = Convert.ToDouble(value[0]).ToString(format);
            string expected = expectedValue.ToString(format);

            if (actual != expected)
            {
                throw new Exception($"Expected {expected} but got {actual}. \n Unrouned: expected {expectedValue} got {value[0]} format string: {format}");
            }
        }
    }
}
