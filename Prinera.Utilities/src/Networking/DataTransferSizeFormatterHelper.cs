using Prinera.ClientServerShared.Utilities;

namespace Prinera.Utilities.Networking
{
    public static class DataTransferSizeFormatterHelper
    {
        /// <summary>
        /// A byte count as text with its unit, e.g. 1536 gives "1.50 KB".
        /// </summary>
        public static string ConvertSize(double bytes)
        {
            return IOHelper.FormatByteSize(bytes);
        }
    }
}
