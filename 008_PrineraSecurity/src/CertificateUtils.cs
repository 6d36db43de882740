using System.Runtime.InteropServices; 

namespace Prinera.Security
{
	public class CertificateUtils
	{
		public CertificateUtils()
		{
		}

		/// <summary>
		/// Both imports return false on failure; SetLastError lets callers read the Win32 error
		/// through Marshal.GetLastWin32Error right after the call.
		/// </summary>
		[DllImport("CertificateUtils.dll", SetLastError=true)]
		public static extern bool CreateCertificate(string szX509Subject,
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
															   string fileName);
		
		/// <summary>
		/// The imported private key is not exportable, unlike one made by CreateCertificate, so
		/// GetPrivateKey fails for an imported certificate.
		/// </summary>
		[DllImport("CertificateUtils.dll", SetLastError=true)]
		public static extern bool ImportCertificate( string filePath, bool privateKeyExportable, string szSubjectStore, bool bSubjectUserStoreLocation );
	}
}
