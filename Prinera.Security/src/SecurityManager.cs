/*
 * Holds the client's certificate-based identity and turns it into signed authorization tokens for
 * service calls. Initialize loads the application certificate, creating it first if it is not
 * found. It then records the client ID and, if given, decrypts the stored user registration.
 * PrepareAuthorizationToken reads that state, so it needs a successful Initialize first, and it
 * signs a fresh request ID on each call. The product methods fetch feature definitions from the
 * product service and flatten them into name/value pairs; the registered definition is kept in
 * AppSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Prinera.ClientServerShared;
using Prinera.ClientServerShared.ClientAuthenticationService;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.Utilities;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Utilities;
using Prinera.Utilities.Localization;

namespace Prinera.Security
{
    public class SecurityManager : ISecurityManager
    {
        /// <summary>
        /// AppSettings key where SetProductDetails stores, and GetProductDetails reads, the
        /// registered product definition.
        /// </summary>
        private const string ProductDefinitionKey = "PRINERA_PRODUCT_DEFINITION";
        private const int CertificateValidityInMonths = 12;
        private readonly Func<IProductService> _productService;

        public SecurityManager(Func<IProductService> productService)
        {
            _productService = productService;
        }

        public CertificateData CurrentCertificateData { get; set; }

        public RegistrationResponse UserRegistrationData { get; set; }

        /// <summary>
        /// Returns true only when initializationException ends up null. A missing certificate leads
        /// to creation and then a second load. If creation fails, its exception is returned and no
        /// load is tried. Any other load failure is returned without trying creation. Exceptions
        /// from decrypting the registration are caught and reported the same way.
        /// </summary>
        public bool Initialize(out Exception initializationException, string cookieId, string userRegistrationDataBlob)
        {
            try
            {
                initializationException = LoadApplicationCertificate();
                if (initializationException is CertificateNotFoundException)
                {
                    initializationException = CreateApplicationCertificate(cookieId) ?? LoadApplicationCertificate();
                }
                if (initializationException == null)
                {
                    // A load that returned null has just set CurrentCertificateData, so it exists
                    // here.
                    CurrentCertificateData.ClientId = cookieId;
                    if (!string.IsNullOrEmpty(userRegistrationDataBlob)) InitializeUserRegistratonData(userRegistrationDataBlob);
                }
            }
            catch (Exception e)
            {
                initializationException = e;
            }
            return initializationException == null;
        }

        /// <summary>
        /// The blob is decrypted by StringProtecter under DataProtectionScope.CurrentUser, then
        /// deserialized with the data contract serializer.
        /// </summary>
        public void InitializeUserRegistratonData(string encryptedBlob)
        {
            UserRegistrationData = Serialization.DeSerializeXMLWithContractSerializer<RegistrationResponse>(StringProtecter.Decrypt(encryptedBlob, DataProtectionScope.CurrentUser));
        }

        public string GetLicenseCookieId()
        {
            return LicenseCookie.GetLicenseCookie(AppSettings.Instance.GetValue<string>("PRINERA_LOGIN_URI"));
        }

        /// <summary>
        /// Creates the named certificate in the current user's personal store, valid for 12 months,
        /// embedding the given data; Initialize passes the cookie ID. Failure is returned as an
        /// exception, never thrown. A false result from CreateCertificate becomes
        /// CertificateCreationFailedException.
        /// </summary>
        public Exception CreateApplicationCertificate(string embeddingCertData)
        {
            try
            {
                DependencyInjector.Resolve<ILogger>().Log(LocalizationManager.GetValue("S_SecurityManagerCreateApplicationCertificateText"));
                return Certificate.CreateCertificate(Certificate.CertificateName, embeddingCertData, CertificateStoreName.Personal, CertificateStoreLocation.User, CertificateValidityInMonths, false, null)
                    ? null
                    : new CertificateCreationFailedException(Certificate.CertificateName);
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// Returns null on success and sets CurrentCertificateData, using the certificate's raw
        /// bytes in Base64 as PublicKey. This replaces any ClientId set earlier. A missing
        /// certificate returns CertificateNotFoundException, which Initialize treats as the cue to
        /// create one. Other failures return the caught exception.
        /// </summary>
        public Exception LoadApplicationCertificate()
        {
            try
            {
                var certificate = Certificate.LoadBySubjectName(Certificate.CertificateName);
                if (certificate == null)
                {
                    return new CertificateNotFoundException(string.Format(LocalizationManager.GetValue("F_SecurityManagerUnableFindCertificateText"), Certificate.CertificateName));
                }
                CurrentCertificateData = new CertificateData { PublicKey = Convert.ToBase64String(certificate.RawData) };
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        public byte[] SignData(string stringToSign)
        {
            return Certificate.SignString(stringToSign);
        }

        /// <summary>
        /// CurrentCertificateData is cleared, so PrepareAuthorizationToken cannot build a token
        /// until a certificate is loaded again.
        /// </summary>
        public void RemoveApplicationCertificate()
        {
            Certificate.RemoveCertificate(Certificate.CertificateName);
            CurrentCertificateData = null;
        }

        /// <summary>
        /// Each token carries a new random RequestId and the signature of that ID's string form. A
        /// null or unparsable ClientId leaves Guid.Empty, because the TryParse result is ignored.
        /// User fields are filled only once registration data exists.
        /// </summary>
        public AuthorizationToken PrepareAuthorizationToken()
        {
            var token = new AuthorizationToken { RequestId = Guid.NewGuid(), ClientCertPublicKey = CurrentCertificateData.PublicKey };
            Guid.TryParse(CurrentCertificateData.ClientId, out var clientId);
            token.ClientId = clientId;
            token.ClientCertSignature = SignData(token.RequestId.ToString());
            if (UserRegistrationData != null)
            {
                token.UserId = new Guid(UserRegistrationData.UserId);
                token.AuthorizationBlob = UserRegistrationData.AuthenticationBlob;
            }
            return token;
        }

        // Runs on a worker thread when the network comes back, so a failure is logged rather than thrown.
        public void SetProductDetails()
        {
            try
            {
                var response = _productService().GetProductFeatureDetails(new AuthorizedRequest { AuthorizationToken = PrepareAuthorizationToken() });
                // Only a zero error code replaces the stored definition; otherwise the previous
                // one stays in AppSettings.
                if (response.Error.Code == 0)
                {
                    AppSettings.Instance[ProductDefinitionKey] = response.ResponsePayloadObject;
                }
            }
            catch (Exception e)
            {
                DependencyInjector.Resolve<ILogger>().LogError("SetProductDetails", e);
            }
        }

        /// <summary>
        /// Returns the definition last stored by SetProductDetails, flattened into name/value
        /// pairs.
        /// </summary>
        public KeyValuePair<string, object>[] GetProductDetails()
        {
            return ToDetails(AppSettings.Instance.GetValue<ProductFeatureDefinition>(ProductDefinitionKey));
        }

        public KeyValuePair<string, object>[] GetUnRegisteredProductFeatureDetails()
        {
            // Sends an AuthorizedRequest without setting a token, and flattens the returned
            // payload the same way as GetProductDetails.
            return ToDetails(_productService().GetUnRegisteredProductFeatureDetails(new AuthorizedRequest()).ResponsePayloadObject);
        }

        /// <summary>
        /// Pairs each public property name of ProductFeatureDefinition with its value read from
        /// definition by reflection, in GetProperties order.
        /// </summary>
        private static KeyValuePair<string, object>[] ToDetails(ProductFeatureDefinition definition)
        {
            return typeof(ProductFeatureDefinition).GetProperties().Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(definition))).ToArray();
        }
    }
}
