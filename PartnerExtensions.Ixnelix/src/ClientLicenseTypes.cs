/*
 * Codes, stored as strings, for the lite and full client licenses.
 */
namespace PartnerExtensions.Ixnelix
{
    public static class ClientLicenseTypes
    {
        public const string Lite = "0";
        public const string Full = "1";
    }
}
