/*
 * Formats byte counts for display. FormatByteSize divides by 1024 until the value is below 1024 or
 * the largest suffix is reached, so 1536 gives "1.50 KB". FormatByteSizeToIntGb always divides
 * three times and then truncates to an int, so 3221225472 gives 3.
 */
using System;

namespace Prinera.ClientServerShared.Utilities
{
    public class IOHelper
    {
        static readonly string[] SizeSuffixes = new[] { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public static string FormatByteSize(double bytes)
        {
            int suffixIndex = 0;

            while (bytes >= 1024 && suffixIndex < SizeSuffixes.Length - 1)
            {
                bytes = bytes / 1024;
                suffixIndex++;
            }

            return string.Format("{0:N2}", Math.Round(bytes, 2)) + " " + SizeSuffixes[suffixIndex];
        }

        public static int FormatByteSizeToIntGb(double bytes)
        {
            int suffixIndex = 0;

            do
            {
                bytes = bytes / 1024;
                suffixIndex++;
            } while (suffixIndex <3);

            return (int)Math.Round(bytes, 2);
        }
    }
}
