/*
 * Makes a certificate signed by the subject's own RSA key, stores it, and can write a PFX backup;
 * it also imports a certificate file into a store. Both public methods finish through AddToStore,
 * which turns the store name string into a StoreName and the bool into CurrentUser or
 * LocalMachine. Only CryptographicException becomes false. An unknown store name or a file write
 * error propagates as its own exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Prinera.Security
{
	public class CertificateUtils
	{
		public CertificateUtils()
		{
		}

		/// <summary>
		/// Both return false when the certificate cannot be made or stored. The key is kept in its key
		/// container, the named one or one the provider names; szSigAlg is always SHA-1 with RSA, and no usage or CA extension is written.
		/// </summary>
		public static bool CreateCertificate(string szX509Subject,
															   string szX509Issuer,
															   string szContainer,
															   int dwKeyType,
															   string szSigAlg,
															   int wMonths,
															   bool privateKeyExportable,
															   int dwUsage,
															   bool bCA,
															   string szSubjectStore,
															   bool bSubjectUserStoreLocation,
														       bool backup,
															   string fileName)
		{
			try
			{
				// The flags pick the machine key store when the location is not the user one, and
				// mark the key non-exportable when requested. If the named container already holds
				// a key, that key is opened rather than a new 2048-bit one being made.
				var rsa = new RSACryptoServiceProvider( 2048, new CspParameters { KeyContainerName = szContainer, KeyNumber = dwKeyType,
					Flags = ( bSubjectUserStoreLocation ? CspProviderFlags.NoFlags : CspProviderFlags.UseMachineKeyStore ) | ( privateKeyExportable ? CspProviderFlags.NoFlags : CspProviderFlags.UseNonExportableKey ) } );
				// Keeps the key in the container after the provider is released, so the stored
				// certificate's private key stays reachable.
				rsa.PersistKeyInCsp = true;
				var request = new CertificateRequest( szX509Subject, rsa, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1 );
				// The issuer name comes from the argument, but the signature is made with the
				// subject's own key. The serial number is the 16 bytes of a new Guid. The
				// certificate is valid from now until now plus wMonths months, so 12 gives one
				// year.
				var cert = new X509Certificate2( request.Create( new X500DistinguishedName( szX509Issuer ), X509SignatureGenerator.CreateForRSA( rsa, RSASignaturePadding.Pkcs1 ),
					DateTimeOffset.Now, DateTimeOffset.Now.AddMonths( wMonths ), Guid.NewGuid().ToByteArray() ).RawData ) { PrivateKey = rsa };
				AddToStore( cert, szSubjectStore, bSubjectUserStoreLocation );
				if ( backup )
				{
					// The PFX has no password. Because the store add comes first, a
					// CryptographicException here returns false with the certificate already
					// stored.
					File.WriteAllBytes( fileName, cert.Export( X509ContentType.Pfx ) );
				}
				return true;
			}
			catch ( CryptographicException )
			{
				return false;
			}
		}
		
		public static bool ImportCertificate( string filePath, bool privateKeyExportable, string szSubjectStore, bool bSubjectUserStoreLocation )
		{
			try
			{
				// Loads the file with no password. PersistKeySet keeps the imported key after this
				// object is gone, and the key goes to the user or machine key set to match the
				// store location.
				AddToStore( new X509Certificate2( filePath, (string)null, X509KeyStorageFlags.PersistKeySet | ( privateKeyExportable ? X509KeyStorageFlags.Exportable : 0 )
					| ( bSubjectUserStoreLocation ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet ) ), szSubjectStore, bSubjectUserStoreLocation );
				return true;
			}
			catch ( CryptographicException )
			{
				return false;
			}
		}

		private static void AddToStore( X509Certificate2 cert, string szSubjectStore, bool bSubjectUserStoreLocation )
		{
			// Parsing ignores case, so "MY" and "TrustedPeople" both resolve. Any other name
			// throws ArgumentException, which the callers' catch blocks do not handle.
			X509Store store = new X509Store( (StoreName)Enum.Parse( typeof( StoreName ), szSubjectStore, true ), bSubjectUserStoreLocation ? StoreLocation.CurrentUser : StoreLocation.LocalMachine );
			store.Open( OpenFlags.ReadWrite );
			try
			{
				store.Add( cert );
			}
			finally
			{
				store.Close();
			}
		}
	}
}
