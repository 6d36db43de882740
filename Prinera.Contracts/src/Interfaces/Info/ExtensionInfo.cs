/*
 * Holds a partner name and an integer API version for an extension.
 */
namespace Prinera.Contracts.Interfaces.Info
{
    public class ExtensionInfo
    {
        public string Partner { get; set; }
        public int APIVersion { get; set; }
    }
}
