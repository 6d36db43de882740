using Shared = Prinera.ClientServerShared.Utilities;

namespace Prinera.Utilities.General
{
    /// <summary>
    /// Argument checks of the client code; hands on to the shared ArgumentHelper.
    /// </summary>
    public static class ArgumentHelper
    {
        public static void CheckNotNull<T>(string paramName, T value)
        {
            Shared.ArgumentHelper.CheckNotNull(paramName, value);
        }

        public static void CheckNotNullOrEmpty(string paramName, string value)
        {
            Shared.ArgumentHelper.CheckNotNullOrEmpty(paramName, value);
        }
    }
}
