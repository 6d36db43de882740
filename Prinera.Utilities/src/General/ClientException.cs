using System;
using Prinera.Utilities.Localization;

namespace Prinera.Utilities.General
{
    public class ClientException : Exception
    {
        public ClientException(string message) : base(message) { }

        /// <summary>
        /// The user text for an error key, or the ExceptionNotFound text when the key has none.
        /// </summary>
        public static string GetExceptionMessage(ClientExceptionMessageKey key)
        {
            try
            {
                return LocalizationManager.GetValue(key.ToString());
            }
            catch
            {
                return LocalizationManager.GetValue("ExceptionNotFound");
            }
        }
    }
}
