namespace Prinera.ClientServerShared.Utilities
{
    public class StringHelper
    {
        /// <summary>
        /// Returns the string with its first character in upper case.
        /// </summary>
        /// <param name="str">The input string.</param>
        /// <returns>The capitalized string, or an empty string for null or empty input.</returns>
        public static string UppercaseFirst(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            // Only the first character changes, e.g. "hello" becomes "Hello"; ToUpper follows the
            // current culture.
            return char.ToUpper(str[0]).ToString() + str.Substring(1);
        }
    }
}
