/*
 * Puts text on the system clipboard. Any exception, including one for null text, is logged and
 * turned into a false return, so callers only need to check the bool.
 */
using System;
using System.Windows;
using Prinera.Contracts.Interfaces;

namespace Prinera.Client.Utilities
{
    public class ClipboardHelper
    {
        public static bool SetText(string text)
        {
            try
            {
                Clipboard.SetText(text);
                return true;
            }
            catch (Exception ex)
            {
                AppComposer.Resolve<ILogger>().LogError("Error when setting clipboard text", ex);
                return false;
            }
        }
    }
}
