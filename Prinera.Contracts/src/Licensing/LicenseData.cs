/*
 * One license record: four strings that together identify it, plus trial and perpetual flags and
 * an expiry date held as a string.
 */
using Prinera.Contracts.Utilities;

namespace Prinera.Contracts.Licensing
{
    public class LicenseData
    {
        public string Product { get; set; }
        public string Organization { get; set; }
        public string AccessCode { get; set; }
        public string Server { get; set; }

        public bool Trial { get; set; }
        public bool Perpetual { get; set; }
        public string ExpriryDate { get; set; }

        /// <summary>
        /// Copies every property into a new object; all are strings or bools, so the copy shares
        /// nothing mutable with the original.
        /// </summary>
        public LicenseData Clone()
        {
            return new LicenseData
            {
                Product = Product,
                Organization = Organization,
                AccessCode = AccessCode,
                Server = Server,
                Trial = Trial,
                Perpetual = Perpetual,
                ExpriryDate = ExpriryDate
            };
        }
    }
}
