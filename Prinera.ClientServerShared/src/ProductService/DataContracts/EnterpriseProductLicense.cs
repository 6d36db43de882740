/*
 * Data contract pairing a product license id with a license blob, both carried as plain strings.
 */
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ProductService.DataContracts
	{
	[DataContract]
	public class EnterpriseProductLicense
			{
		[DataMember()]
		public string ProductLicenseId {
			get;
			set;
			}

		[DataMember()]
		public string LicenseCryptoBlob {
			get;
			set;
			}
		}
	}
