/*
 * Contract for certificate and registration handling. It covers initialization from a cookie id
 * and an encrypted registration blob, creating, loading and removing an application certificate,
 * signing strings into bytes, building authorization tokens, and exposing product details as
 * name-value pairs.
 */
using System.Collections.Generic;
using Prinera.ClientServerShared;
using Prinera.ClientServerShared.ClientAuthenticationService;

namespace Prinera.Contracts.Interfaces
{
    public interface ISecurityManager
    {
        CertificateData CurrentCertificateData { get; set; }
        
        RegistrationResponse UserRegistrationData { get; set; }
        
        /// <summary>
        /// Reports failure through both the bool result and the out exception.
        /// </summary>
        bool Initialize(out System.Exception initializationException, string cookieId, string userRegistrationDataBlob);
        void InitializeUserRegistratonData(string encryptedBlob);
        string GetLicenseCookieId();
        
        System.Exception CreateApplicationCertificate(string embeddingCertData);
        System.Exception LoadApplicationCertificate();
        
        byte[] SignData(string stringToSign);

        void RemoveApplicationCertificate();
        
        AuthorizationToken PrepareAuthorizationToken();
        
        void SetProductDetails();
        KeyValuePair<string, object>[] GetProductDetails();
        KeyValuePair<string, object>[] GetUnRegisteredProductFeatureDetails();
    }
}
