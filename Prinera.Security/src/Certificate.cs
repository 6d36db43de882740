/*
 * Creates, finds, removes and imports a client X.509 certificate, and reads or uses its RSA key,
 * on top of the CertificateUtils helpers. CreateCertificate turns the two enums into a store name
 * string and a user/machine flag before delegating. The lookups, GetPublicKey, GetPrivateKey and
 * SignString, all go through LoadBySubjectName, which searches only the current user's My store. A
 * certificate created into TrustedPeople or the machine store is therefore not seen by them. Each
 * key method throws CertificateNotFoundException when no certificate with subject CertificateName
 * is present.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Prinera.Security
{
	public enum CertificateStoreName
	{
		Personal = 0,
		TrustedPeople = 1,
	}

	public enum CertificateStoreLocation
	{
		User = 0,
		Machine = 1,
	}

	public class Certificate
	{
		/// <summary>
		/// Passed through CertificateUtils as the CspParameters KeyNumber of the new RSA key.
		/// </summary>
		private static int AT_KEYEXCHANGE = 1;
		/// <summary>
		/// AddToStore parses these names into StoreName without regard to case, so "MY" becomes
		/// StoreName.My.
		/// </summary>
		private static string MY = "MY";
		private static string TrustedPeople = "TrustedPeople";
		private static string szOID_RSA_SHA1RSA = "1.2.840.113549.1.1.5";

		public static string CertificateName
		{
			get
			{
				return "CN=PrineraClient";
			}
		}

		public static string CertificateIssuerName
		{
			get
			{
				return "CN=Prinera Inc";
			}
		}	

		/// <summary>
		/// The issuer is always CertificateIssuerName, and the private key is always exportable,
		/// with usage 0 and no CA flag. Personal maps to "MY" and any other value to
		/// "TrustedPeople". User maps to the current user and any other value to the machine. When
		/// backup is true, a PFX copy is written to fileName.
		/// </summary>
		public static bool CreateCertificate( string name, string containerName, CertificateStoreName storeName, CertificateStoreLocation storeLoc, int validityInMonths, bool backup, string fileName )
		{  
			return CertificateUtils.CreateCertificate( name, CertificateIssuerName, containerName, AT_KEYEXCHANGE, szOID_RSA_SHA1RSA,
				                                       validityInMonths, true, /* exportable private key */ 0,
				                                       false, storeName == CertificateStoreName.Personal ? MY : TrustedPeople,
				                                       storeLoc == CertificateStoreLocation.User ? true : false, backup, fileName );
		}
		
		/// <summary>
		/// Returns null when nothing matches and throws when more than one certificate matches, so
		/// callers receive either one certificate or null.
		/// </summary>
		public static X509Certificate2 LoadBySubjectName( string name )
		{
			X509Store store = new X509Store( StoreName.My, StoreLocation.CurrentUser );
			store.Open (OpenFlags.ReadOnly );
			
			try
			{  
				// Matching is on the full distinguished name, so "CN=PrineraClient" must match
				// the subject exactly; false means expired or untrusted certificates are returned
				// too.
				X509Certificate2Collection certColl = store.Certificates.Find( X509FindType.FindBySubjectDistinguishedName, name, false );
				if ( certColl == null || certColl.Count == 0 )
				{
					return null;
				}
				else if ( certColl.Count > 1 )
				{
					throw new Exception("Multiple Certificates Found.");
				}

				return certColl[0];
			}
			finally
			{
				// Runs on the throw path for multiple matches too, so the store is never left
				// open.
				store.Close();
			}
		}
		
		/// <summary>
		/// Removes every certificate whose subject matches name from the current user's My store.
		/// Returns true even when nothing matched. Any exception, from opening the store or
		/// removing a certificate, is traced and turned into false.
		/// </summary>
		public static bool RemoveCertificate( string name )
		{
			bool retVal = true;

			try
			{
				X509Store store = new X509Store( StoreName.My, StoreLocation.CurrentUser );
				store.Open(OpenFlags.ReadWrite);
				
				try
				{
					// Find returns a separate collection, so removing certificates from the store
					// does not disturb this enumeration.
					X509Certificate2Enumerator enumerator = store.Certificates.Find( X509FindType.FindBySubjectDistinguishedName, name, false ).GetEnumerator();
					
					while ( enumerator.MoveNext() )
					{
						X509Certificate2 cert = enumerator.Current;
						store.Remove(cert);
					}
				}
				finally
				{
					store.Close();
				}
			}
			catch ( Exception e )
			{
				Trace.TraceError( "RemoveCertificate failed" + e.Message + e.StackTrace );
				retVal = false;
			}

			return retVal;
		}	

		public static bool ImportCertificate( string filePath )
		{
			// Imports into the current user's My store with a non-exportable private key. A file
			// that fails with a CryptographicException yields false.
			return CertificateUtils.ImportCertificate ( filePath, false, MY, true );
		}

		public static string GetPublicKey()
		{
			X509Certificate2 cert = LoadBySubjectName( CertificateName );

			if ( cert == null )
			{
				throw new CertificateNotFoundException();
			}

			// With false, the XML holds only the public modulus and exponent.
			return cert.PublicKey.Key.ToXmlString( false );
		}

		public static string GetPrivateKey()
		{	
			X509Certificate2 cert = LoadBySubjectName( CertificateName );

			if ( cert == null )
			{
				throw new CertificateNotFoundException();
			}
			
			// With true, the XML includes the private parameters. If the key cannot be exported,
			// the exception reaches the caller, unlike in SignString.
			return cert.PrivateKey.ToXmlString( true );
		}

		public static byte[] SignString( string stringToBeSigned )
		{	  
			X509Certificate2 cert = LoadBySubjectName( CertificateName );

			if ( cert == null )
			{
				throw new CertificateNotFoundException();
			}

			RSACryptoServiceProvider provider = null;

			try
            {
				provider = cert.PrivateKey as RSACryptoServiceProvider;
	    
	            // Hashes with SHA-1 over the ASCII bytes, so any non-ASCII character becomes '?'.
	            // For example, "a€" and "a?" produce the same signature, and a verifier must
	            // encode the same way.
	            return provider.SignData( Encoding.ASCII.GetBytes( stringToBeSigned ), new SHA1CryptoServiceProvider() );
			}
			catch ( CryptographicException e )
			{
				// Only CryptographicException is rewrapped; other exceptions pass through
				// unchanged.
				throw new CertificateCorruptException( "Could not read private data.", e );
			}
            finally
            {
                if ( provider != null )
				{
					// Releases the provider after the signature has been computed or the attempt
					// has failed.
					provider.Clear();
				}
            }      
		}
	}
	
	public class CertificateCreationFailedException : ApplicationException
	{
		/// <summary>Constructor.</summary>
		public CertificateCreationFailedException()
		{
		}
		/// <summary>Constructor.</summary>
		/// <param name="msg">[] required <c>string</c> Message.</param>
		public CertificateCreationFailedException( string msg )
			: base( msg )
		{
		}
		/// <summary>Constructor.</summary>
		/// <param name="msg">[] required <c>string</c> Message.</param>
		/// <param name="innerException">[] required <c>Exception</c> Inner exception.</param>
		public CertificateCreationFailedException( string msg, Exception innerException )
			: base( msg, innerException )
		{
		}
	}
	
	/// <summary>
	/// Thrown by GetPublicKey, GetPrivateKey and SignString when the certificate with subject
	/// CertificateName is absent from the current user's My store.
	/// </summary>
	public class CertificateNotFoundException : ApplicationException
	{
		/// <summary>Constructor.</summary>
		public CertificateNotFoundException()
		{
		}
		/// <summary>Constructor.</summary>
		/// <param name="msg">[] required <c>string</c> Message.</param>
		public CertificateNotFoundException( string msg )
			: base( msg )
		{
		}
		/// <summary>Constructor.</summary>
		/// <param name="msg">[] required <c>string</c> Message.</param>
		/// <param name="innerException">[] required <c>Exception</c> Inner exception.</param>
		public CertificateNotFoundException( string msg, Exception innerException )
			: base( msg, innerException )
		{
		}
	}
	
	/// <summary>
	/// Thrown by SignString, wrapping the CryptographicException raised while reading or using the
	/// private key.
	/// </summary>
	public class CertificateCorruptException : ApplicationException
	{
		/// <summary>Constructor.</summary>
		public CertificateCorruptException()
		{
		}
		/// <summary>Constructor.</summary>
		/// <param name="msg">[] required <c>string</c> Message.</param>
		public CertificateCorruptException( string msg )
			: base( msg )
		{
		}
		/// <summary>Constructor.</summary>
		/// <param name="msg">[] required <c>string</c> Message.</param>
		/// <param name="innerException">[] required <c>Exception</c> Inner exception.</param>
		public CertificateCorruptException( string msg, Exception innerException )
			: base( msg, innerException )
		{
		}
	}
}
