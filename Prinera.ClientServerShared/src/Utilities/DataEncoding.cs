using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Prinera.ClientServerShared.Utilities
{
    public class DataEncoding
    {
        //English text to Base64 encode 
        public static string EncodeToBase64(string toEncode)
        {
            // Text is UTF-8 encoded first, so any Unicode text round-trips through
            // DecodeFromBase64.
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(toEncode));
        }

        //Base64 encoded to text
        public static string DecodeFromBase64(string encodedData)
        {
            byte[] toDecode = System.Convert.FromBase64String(encodedData);
            return System.Text.Encoding.UTF8.GetString(toDecode);
        }

        public static string DecodeFromModifiedBase64(string encodedData)
        {
            // URL-safe Base64 uses '-' and '_'. Padding is restored to a multiple of 4, so a
            // length of 10 gets "==" and becomes 12.
            encodedData = encodedData.Replace('-', '+').Replace('_', '/');
            encodedData = encodedData.PadRight(encodedData.Length + (4 - encodedData.Length % 4) % 4, '=');
            byte[] toDecode = System.Convert.FromBase64String(encodedData);
            return System.Text.Encoding.UTF8.GetString(toDecode);
        }

        // This method is used to encode url text, for instance, in webservice case.
        public static string EncodeUrlText(string text)
        {
            return System.Web.HttpUtility.UrlEncode(text);
        }

        public static string CapitalizText(string text)
        {
            //Text format for chanel name should capitalize the first character and rest to lower case
            //capitalize the first letter of all words in the text string
            var currentCulture = new CultureInfo("en-US", false);
            TextInfo ti = currentCulture.TextInfo;
            // ToTitleCase leaves words that are all uppercase unchanged. Only mixed or lowercase
            // words are recased.
            text = ti.ToTitleCase(text);
            return text;

        }

        public static string ConcatenateAsAString(IEnumerable array, string separator)
        {
            // A null array or empty separator gives an empty string. Items that are null append
            // only the separator.
            if (array == null || string.IsNullOrEmpty(separator))
            {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder();
            foreach (var item in array)
            {
                stringBuilder.Append(item + separator);
            }

            var stringResult = stringBuilder.ToString();
            if (!string.IsNullOrEmpty(stringResult))
            {
                // Drops the trailing separator. With ", ", the items a and b give "a, b, " and
                // then "a, b".
                stringResult = stringResult.Substring(0, stringResult.LastIndexOf(separator, StringComparison.InvariantCultureIgnoreCase));
            }

            return stringResult;
        }
    }



}
