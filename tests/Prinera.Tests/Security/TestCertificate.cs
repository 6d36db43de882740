using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Prinera.Security;
using Xunit;

namespace Prinera.Tests.Security
{
    /// <summary>Puts the test client certificate (CN=PrineraClient) with its private key in the user's store, and takes both out again.</summary>
    public sealed class TestCertificate : IDisposable
    {
        readonly RSACryptoServiceProvider _monoKey;

        public TestCertificate()
        {
            var pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Security", "test-client.pfx");
            var cert = new X509Certificate2(pfx, (string)null, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            store.Close();
            // Windows links an imported private key to the stored certificate; Mono's store looks for it in the key container named by the certificate's hash.
            var mono = Type.GetType("Mono.Security.X509.X509Certificate, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            if (mono == null) return;
            var container = BitConverter.ToString((byte[])mono.GetProperty("Hash").GetValue(Activator.CreateInstance(mono, cert.RawData))).Replace("-", "");
            _monoKey = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = container });
            _monoKey.ImportParameters(((RSA)cert.PrivateKey).ExportParameters(true));
            _monoKey.PersistKeyInCsp = true;
        }

        public void Dispose()
        {
            Certificate.RemoveCertificate(Certificate.CertificateName);
            if (_monoKey != null) { _monoKey.PersistKeyInCsp = false; _monoKey.Clear(); }
        }

        /// <summary>The SOAP answer a WCF service gives to operation of the contract in serviceNs.</summary>
        public static string SoapAnswer(string serviceNs, string operation, object result)
        {
            var text = new StringWriter();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                xml.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                xml.WriteStartElement("s", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                xml.WriteStartElement(operation + "Response", serviceNs);
                new DataContractSerializer(result.GetType(), operation + "Result", serviceNs).WriteObject(xml, result);
            }
            return text.ToString();
        }
    }
}
