using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GARDENOR.Framework.Extensions
{
    /// <summary>
    /// Argument guards for strings, returning the argument so a check can sit inline in an
    /// assignment or call.
    /// </summary>
    public static class StringExtensions
    {
        public static string ThrowIfNullOrWhiteSpace(this string argument, string argumentName)
        {
            // Empty and whitespace-only strings are rejected like null, yet all three raise
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentNullException(argumentName);
            }
            return argument;
        }

        // This method parses the string into a collection of strings on GARDENOR's delimiting chars.
        // If the number of expected delimited parameters is provided, it limits the result, so
        // that the last entry in the collection will always contain the remaining unprocessed line.
        public static IEnumerable<string> SplitGARDENORDeliminatedString(this string line, int count = int.MaxValue)
        {
            // String.Split rejects a negative count and returns nothing for zero, so any count
            // below one is raised to one, which yields the whole trimmed line.
            if (count < 1)
            {
                count = 1;
            }

            if (!string.IsNullOrWhiteSpace(line))
            {
                // Each piece is trimmed after splitting, so "a, b\t c" with count 2 gives "a" and
                // "b\t c", the tab still inside the remainder.
                return line.Split(new[] {',', '\t'}, count).Select(p => p.Trim()).ToList();
            }
            // Null, empty and whitespace-only lines all give an empty list rather than one empty
            // entry.
            return new List<string>();
        }

        // This method tests the given string to determine if it contains any GARDENOR delimiters.
        public static bool HasGARDENORDelimiters(this string line)
        {
            if (!string.IsNullOrWhiteSpace(line))
            {
                return line.Contains(',') || line.Contains('\t');
            }
            return false;
        }

        #region Culture Invariant String Conversions
        // Converts values to string format using the InvariantCulture for formatting options.
        public static string ToStringInvariantCulture(this object value)
        {
            // Null input gives an empty string, not the text "null".
            var returnString = string.Empty;

            if (value != null)
            {
                if (value is double)
                {
                    returnString = ((double)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is int)
                {
                    returnString = ((int)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is string)
                {
                    returnString = (string)value;
                }
                else if (value is DateTime)
                {
                    returnString = ((DateTime)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is TimeSpan)
                {
                    // The "c" format is the constant invariant form, for example 1.02:03:04 for
                    // one day, two hours, three minutes and four seconds.
                    returnString = ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture);
                }
                else if (value is long)
                {
                    returnString = ((long)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is decimal)
                {
                    returnString = ((decimal)value).ToString(CultureInfo.InvariantCulture);
                }
                else if (value is float)
                {
                    returnString = ((float)value).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    // Any type not listed above, including enums and bools, is formatted by its
                    // own ToString and so may still depend on the current culture.
                    returnString = value.ToString();
                }
            }
            return returnString;
        }

        // Converts values to string format using InvariantCulture but using the passed in format string
        // to format the output.  Strings are returned unchanged and any other type falls back to its
        // plain ToString().
        public static string ToStringInvariantCulture(this object value, string format)
        {
            var returnString = string.Empty;

            if (value != null)
            {
                if (value is double)
                {
                    returnString = ((double)value).ToString(format, CultureInfo.InvariantCulture);
                }
                else if (value is int)
                {
                    returnString = ((int)value).ToString(format, CultureInfo.InvariantCulture);
                }
                else if (value is string)
                {
                    // Strings ignore the format, so "F2" leaves "abc" as "abc".
                    returnString = (string)value;
                }
                else if (value is DateTime)
                {
                    returnString = ((DateTime)value).ToString(format, CultureInfo.InvariantCulture);
                }
                else if (value is TimeSpan)
                {
                    returnString = ((TimeSpan)value).ToString(format, CultureInfo.InvariantCulture);
                }
                else if (value is long)
                {
                    returnString = ((long)value).ToString(format, CultureInfo.InvariantCulture);
                }
                else if (value is decimal)
                {
                    returnString = ((decimal)value).ToString(format, CultureInfo.InvariantCulture);
                }
                else if (value is float)
                {
                    returnString = ((float)value).ToString(format, CultureInfo.InvariantCulture);
                }
                else
                {
                    // The format is dropped here too, so the same format string can give formatted
                    // numbers and unformatted other values side by side.
                    returnString = value.ToString();
                }
            }
            return returnString;
        }

        // Parses an integer using the InvariantCulture; text that is not an integer throws
        // FormatException.
        public static int IntegerParseInvariantCulture(this string value)
        {
            return int.Parse(value, CultureInfo.InvariantCulture);
        }
        #endregion Culture Invariant String Conversions

        #region SplitLines
        /// <summary>
        /// Splits the string into lines delimited by CRLF or LF but not CR. Empty lines are dropped.
        /// </summary>
        public static IEnumerable<string> SplitLines(this string text)
        {
            // A lone CR is not a break, so "a\rb" stays one line; RemoveEmptyEntries drops both
            // blank lines and the trailing break.
            return text == null
                ? new string[] { }
                : text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
        #endregion
    }
}
