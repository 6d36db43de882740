/*
 * Tests SecurityManager with the test client certificate installed by TestCertificate. The "App"
 * collection stops these tests from running in parallel with others that share AppHost settings.
 * Initialize is given either an encrypted registration blob or null. Later calls build signed
 * authorization tokens, or fetch the product definition from a LocalServer through the proxy
 * factory passed in the constructor.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Prinera.ClientServerShared.ClientAuthenticationService;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.ServiceClient.Proxy;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;
using Prinera.Contracts.Utilities;
using Prinera.Security;
using Prinera.Tests.Contracts;
using Prinera.Tests.Shared;
using Xunit;

namespace Prinera.Tests.Security
{
    [Collection("App")]
    public class SecurityManagerTests : IDisposable
    {
        const string ProductNs = "http://www.prinera.example/services/namespace/IProductService";
        /// <summary>
        /// Static, so every test in the class uses the same client ID.
        /// </summary>
        static readonly Guid ClientId = Guid.NewGuid();
        readonly TestCertificate _certificate;
        readonly SecurityManager _security;
        /// <summary>
        /// Not readonly: the proxy factory lambda reads this field on each call, so a test can
        /// point it at a new LocalServer after construction.
        /// </summary>
        string _productServiceUrl;

        public SecurityManagerTests()
        {
            // Reads AppHost.Settings and discards the value before the certificate and
            // SecurityManager are set up.
            _ = AppHost.Settings;
            _certificate = new TestCertificate();
            _security = new SecurityManager(() => new ProductServiceProxy(_productServiceUrl));
        }

        public void Dispose() => _certificate.Dispose();

        [Fact]
        public void TokenCarriesTheRegistrationAndIsSignedByTheClientCertificate()
        {
            string _;
            var registration = new RegistrationResponse { UserId = Guid.NewGuid().ToString(), AuthenticationBlob = "server-issued blob" };
            // The registration is serialized with the data contract serializer and encrypted for
            // the current user, the form Initialize expects for its blob argument.
            var blob = StringProtecter.Encrypt(Serialization.SerializeXMLWithContractSerializer<RegistrationResponse>(registration, out _), DataProtectionScope.CurrentUser);

            // On failure, the returned error text becomes the assertion message.
            Assert.True(_security.Initialize(out var error, ClientId.ToString(), blob), error?.ToString());
            var token = _security.PrepareAuthorizationToken();

            var cert = new X509Certificate2(Convert.FromBase64String(token.ClientCertPublicKey));
            Assert.Equal("CN=PrineraClient", cert.Subject);
            // The signature is expected to be an SHA-1 RSA signature over the ASCII text of
            // RequestId, verifiable with the certificate's own public key.
            Assert.True(((RSACryptoServiceProvider)cert.PublicKey.Key).VerifyData(Encoding.ASCII.GetBytes(token.RequestId.ToString()), new SHA1CryptoServiceProvider(), token.ClientCertSignature));
            Assert.Equal(ClientId, token.ClientId);
            Assert.Equal(registration.UserId, token.UserId.ToString());
            Assert.Equal("server-issued blob", token.AuthorizationBlob);
            // Each token gets a new RequestId.
            Assert.NotEqual(token.RequestId, _security.PrepareAuthorizationToken().RequestId);
        }

        [Fact]
        public void ProductDefinitionFromTheProductServiceIsStoredAndAFailedAnswerKeepsTheLastOne()
        {
            Assert.True(_security.Initialize(out var error, ClientId.ToString(), null), error?.ToString());
            var definition = new ProductFeatureDefinition { CurrentProductSku = ProductSku.Pro, MaxVideoLengthSecs = 600 };
            // The first server answers with an error object left at its default and a definition
            // whose MaxVideoLengthSecs is 600.
            using (var server = new LocalServer(path => TestCertificate.SoapAnswer(ProductNs, "GetProductFeatureDetails", new ServiceResponse<ProductFeatureDefinition> { Error = new ServiceError(), ResponsePayloadObject = definition })))
            {
                _productServiceUrl = server.Url + "/ProductService.svc";
                _security.SetProductDetails();

                // The request sent to the product service must carry the certificate signature.
                Assert.Contains("ClientCertSignature", server.Requests[0].Body);
                Assert.Equal(600, AppHost.Settings.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION").MaxVideoLengthSecs);
            }
            // The second server answers with error code 3 and no payload.
            using (var server = new LocalServer(path => TestCertificate.SoapAnswer(ProductNs, "GetProductFeatureDetails", new ServiceResponse<ProductFeatureDefinition> { Error = new ServiceError { Code = 3 } })))
            {
                _productServiceUrl = server.Url + "/ProductService.svc";
                _security.SetProductDetails();

                // Exactly one request reached the server, so a failed answer is not retried, and
                // the stored value stays at 600.
                Assert.Single(server.Requests);
                Assert.Equal(600, AppHost.Settings.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION").MaxVideoLengthSecs);
            }
        }
    }
}
