/*
 * Carries a client identifier together with that client's public key, both as plain strings.
 */
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.ClientServerShared.MediaService.DataContracts;

namespace Prinera.Contracts.Interfaces
{
    public class CertificateData
    {
        public string ClientId { get;set;}
        public string PublicKey { get; set; }
    }
}
