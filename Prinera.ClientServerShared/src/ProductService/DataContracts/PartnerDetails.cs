/*
 * Data contract holding a partner's name and its data, both as plain strings.
 */
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ProductService.DataContracts
	{
	[DataContract]
	public class PartnerDetails
			{
		[DataMember()]
		public string PartnerName {
			get;
			set;
			}

		[DataMember()]
		public string PartnerData {
			get;
			set;
			}
		}
	}
