/*
 * Keeps a list of licenses keyed by the combination of access code, organization, product and
 * server, and round-trips it through JSON. Lookups go through FindInternal, which returns the
 * stored object; Find, Add and Update hand back clones, so callers can change stored entries only
 * through Update. Licenses must be non-null before any lookup, which FromJson guarantees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace Prinera.Contracts.Licensing
{
    public class LicenseCollection
    {
        public List<LicenseData> Licenses { get; set; }

        /// <summary>
        /// Matches all four strings with exact, case-sensitive equality and returns the first match
        /// or null.
        /// </summary>
        public LicenseData FindInternal(string accessCode, string org, string prod, string server)
        {
            return Licenses.FirstOrDefault(x => (x.AccessCode == accessCode && x.Organization == org && x.Product == prod && x.Server == server));
        }

        public LicenseData Find(string accessCode, string org, string prod, string server)
        {
            var license = FindInternal(accessCode, org, prod, server);
            if (license == null)
                return null;

            return license.Clone();
        }

        public LicenseData Add(string accessCode, string org, string prod, string server, bool perpetual, bool trial, string expDate)
        {
            // The four-part key must be unique, so adding "A1", "Org", "Prod", "srv" twice throws
            // on the second call.
            if (FindInternal(accessCode, org, prod, server) != null)
                throw new Exception("LicenseCollection - Cannot Add. License Combination already exist.");

            var newLicenseData = new LicenseData
            {
                AccessCode = accessCode,
                Organization = org,
                Product = prod,
                Server = server,
                ExpriryDate = expDate,
                Perpetual = perpetual,
                Trial = trial
            };

            Licenses.Add(newLicenseData);

            return newLicenseData.Clone();
        }

        public LicenseData Update(string accessCode, string org, string prod, string server, bool perpetual, bool trial, string expDate)
        {
            var license = FindInternal(accessCode, org, prod, server);
            if (license == null)
                throw new Exception("LicenseCollection - Cannot Update. License Combination not found");

            // Only the three license terms change; the key fields stay as stored.
            license.Perpetual = perpetual;
            license.Trial = trial;
            license.ExpriryDate = expDate;

            return license.Clone();
        }

        public string ToJson()
        {
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(this);
        }

        public static LicenseCollection FromJson(string raw)
        {
            var serializer = new JavaScriptSerializer();
            var collection = serializer.Deserialize<LicenseCollection>(raw);
            // JSON without a Licenses member, or with null, would leave the list null and make
            // every lookup throw.
            if (collection.Licenses == null)
                collection.Licenses = new List<LicenseData>();

            return collection;
        }
    }
}
