using System.Text.RegularExpressions;

namespace HelperCommon
{
    public static class RegExp
    {
        private static readonly Regex EmailPattern = new Regex(@"^[\w.+'-]+@[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)*\.[A-Za-z]{2,}$");

        /// <summary>
        /// True for one plain e-mail address such as name@example.co.il.
        /// </summary>
        public static bool Email(string address)
        {
            return !string.IsNullOrEmpty(address) && EmailPattern.IsMatch(address);
        }
    }
}
