/*
 * Checks email syntax with one case-insensitive regular expression. Null, empty input, or any
 * exception raised during matching yields false.
 */
using System.Text.RegularExpressions;

namespace Prinera.ClientServerShared.Utilities
{
    public class DataValidation
    {
        //validate email address
        public static bool IsValidEmail(string emailAddress)
        {
            try
            {
                if (string.IsNullOrEmpty(emailAddress))
                {
                    return false;
                }

                // The local part is either quoted or unquoted with no doubled dots. The domain is
                // either a bracketed dotted IPv4 literal or labels ending in a final part of 2 to
                // 17 characters.
                return Regex.IsMatch(emailAddress,
                                     @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                     @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", 
                                     RegexOptions.IgnoreCase);

            } 
            catch (System.Exception)
            {
             return false;
            }

        }
    }
}
