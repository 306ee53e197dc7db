/*
 * Converts loosely typed values, such as DataRow cells, boxed objects and LINQ to XML nodes, into
 * int, string, bool and DateTime, and returns a fixed default instead of throwing on the usual bad
 * input. Str is the shared text step: Num, Bool and DateT pass strings and XML nodes through it
 * before parsing, and Bool hands text that is neither "true" nor "false" on to Num. Every
 * converter calls IsEmpty first, so null and DBNull never reach a type test.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace CallBizDTO.BLL.IO
{
    /// <summary>
    /// Lenient conversions of DataRow cells, boxed values and XML nodes. Null and DBNull give
    /// 0, "", false and DateTime.MinValue.
    /// </summary>
    public static class Input
    {
        public static int Num(object value)
        {
            if (IsEmpty(value))
            {
                return 0;
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            if (value is string || value is XNode)
            {
                // Strings and any XNode share this path; " 1,234 " is trimmed, fails the int parse
                // because of the comma, and then parses as decimal 1234.
                string text = Str(value).Trim();
                int number;
                decimal fraction;
                bool boolean;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    return number;
                }
                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out fraction))
                {
                    // The cast drops the fraction toward zero, so "12.7" gives 12 and "-3.9" gives
                    // -3.
                    return (int)fraction;
                }
                if (bool.TryParse(text, out boolean))
                {
                    return boolean ? 1 : 0;
                }
                return 0;
            }
            try
            {
                // Other types use Convert rounding, so 2.5 gives 2 and 3.5 gives 4; an XAttribute
                // is not an XNode, so it lands here, and its failed conversion gives 0.
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static string Str(object value)
        {
            if (IsEmpty(value))
            {
                return string.Empty;
            }
            if (value is XElement)
            {
                return ((XElement)value).Value;
            }
            if (value is XText)
            {
                return ((XText)value).Value;
            }
            // Other nodes, such as XComment, and an XAttribute come back as their markup text.
            return value.ToString();
        }

        public static bool Bool(object value)
        {
            if (IsEmpty(value))
            {
                return false;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            if (value is string || value is XNode)
            {
                string text = Str(value).Trim();
                bool boolean;
                if (bool.TryParse(text, out boolean))
                {
                    return boolean;
                }
                // "2" becomes true through Num, while "yes" gives 0 and so false.
                return Num(text) != 0;
            }
            try
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static DateTime DateT(object value)
        {
            if (IsEmpty(value))
            {
                return DateTime.MinValue;
            }
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            if (value is DateTimeOffset)
            {
                return ((DateTimeOffset)value).DateTime;
            }
            DateTime date;
            string text = Str(value).Trim();
            // The current culture is consulted only for text that the invariant culture rejects.
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(text, out date))
            {
                return date;
            }
            return DateTime.MinValue;
        }

        private static bool IsEmpty(object value)
        {
            return value == null || value is DBNull;
        }
    }
}
