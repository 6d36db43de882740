using System.Runtime.InteropServices;

namespace Prinera.Utilities.Networking
{
    public static class Networking
    {
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        /// <summary>
        /// Asks WinINet whether the machine has an internet connection.
        /// </summary>
        public static bool CheckInternetConnectionUsingWininet()
        {
            int flags;
            return InternetGetConnectedState(out flags, 0);
        }
    }
}
