/*
 * Adds regex matching to strings, e.g. "/I" matches "(?i)^(-|/)i".
 */
using System.Text.RegularExpressions;

namespace Broadbeach.Service
{
    public static class StringExtensions
    {
        public static bool IsMatch(this string input, string pattern)
        {
            return Regex.IsMatch(input, pattern);
        }
    }
}
