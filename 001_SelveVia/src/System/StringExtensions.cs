/*
 * String helpers for nullable integer parsing, null checks, e-mail checks and word wrapping.
 * ToWordWrapped splits text at Environment.NewLine, cuts overlong lines with BreakLine at the last
 * whitespace or slash within the width, and keeps the original number of trailing newlines.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Mail;

namespace System
{
    public static class StringExtensions
    {
        public static int? ToNullableInt(this string stringValue)
        {
            if (stringValue != null)
            {
                // Anything int.TryParse rejects, such as "abc" or "3000000000" beyond int range,
                // gives null, the same as a null input.
                if (int.TryParse(stringValue, out var result))
                {
                    return result;
                }
                else
                    return null;
            }
            else
                return null;
        }

        public static bool IsNullOrEmpty(this string val)
        {
            return String.IsNullOrEmpty(val);
        }

        public static bool IsNullOrWhiteSpace(this string val)
        {
            return String.IsNullOrWhiteSpace(val);
        }

        public static bool IsValidEmail(this string val)
        {
            if (val.IsNullOrEmpty()) return false;
            try
            {
                // Only the MailAddress constructor decides; a FormatException means false, while
                // other exception types propagate.
                var m = new MailAddress(val);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        // https://stackoverflow.com/questions/20368118/how-to-wordwrap-a-string-by-character-count-not-whole-words
        public static string ToWordWrapped(this string text, int widthInCharacters)
        {
            if (text == null)
            {
                return null;
            }

            // Counts the NewLine sequences ending the text, because TrimEnd below removes them and
            // they are appended again afterwards.
            int stripped = 0;
            int newLineLength = Environment.NewLine.Length;
            for (int p = text.Length - newLineLength; p > -1; p -= newLineLength)
            {
                if (!text.Substring(p).StartsWith(Environment.NewLine))
                    break;
                stripped++;
            }

            StringBuilder sb = new StringBuilder();
            if (widthInCharacters < 1)
            {
                // invalid parameter/no word wrap
                return text;
            }
            // Each pass handles one source line from p up to lf, the next NewLine or the end; next
            // then skips past that NewLine.
            for (int p = 0, next; p < text.Length; p = next)
            {
                int lf = text.IndexOf(Environment.NewLine, p);
                if (lf == -1)
                {
                    lf = text.Length;
                    next = lf;
                }
                else
                {
                    next = lf + Environment.NewLine.Length;
                }
                if (lf > p)
                {
                    // With "aaa bbb ccc" and width 5, BreakLine returns 3, "aaa" is written and
                    // the space skipped, then "bbb", then "ccc" on three lines.
                    do
                    {
                        // split lines too long
                        int len = lf - p;
                        if (len > widthInCharacters)
                        {
                            len = BreakLine(text, p, widthInCharacters);
                        }
                        sb.Append(text, p, len);
                        sb.Append(Environment.NewLine);
                        p = p + len;
                        // discard spaces at beginning of line
                        while (p < lf && char.IsWhiteSpace(text[p]))
                        {
                            p++;
                        }
                    } while (lf > p);
                }
                else
                {
                    // preserve paragraphs
                    sb.Append(Environment.NewLine);
                }
            }

            string finalResult = sb.ToString();
            // TrimEnd also drops trailing spaces and the newline added after the last line, before
            // the counted newlines are restored.
            finalResult = finalResult.TrimEnd();
            for (int i = 0; i < stripped; i++)
            {
                finalResult += Environment.NewLine;
            }

            return finalResult;
        }

        private static int BreakLine(string text, int pos, int max)
        {

            bool ShouldBreak(char character)
            {
                return char.IsWhiteSpace(character) ||
                       character == '/';
            }

            // find last whitespace in line
            int i = max;
            // Scanning starts at offset max, one past the width, so a space right after a
            // full-width line still allows a cut at exactly max; the caller only calls this when
            // the line exceeds max, so pos + max stays inside the text.
            while (i >= 0 && !ShouldBreak(text[pos + i]))
            {
                i--;
            }
            // if no whitespace found, break at maximum length
            if (i < 0)
            {
                return max;
            }
            // find start of whitespace
            while (i >= 0 && ShouldBreak(text[pos + i]))
            {
                // Stepping back over the whole run of break characters leaves them unwritten; a
                // slash is excluded too, and since only whitespace is skipped afterwards,
                // "abc/def" at width 4 becomes "abc" then "/def".
                i--;
            }
            // return length of text before whitespace, or break at maximum length if none
            return i < 0 ? max : i + 1;
        }
    }
}
