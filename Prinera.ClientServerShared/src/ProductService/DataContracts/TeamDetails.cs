/*
 * Team name, contact number and size, serialized under the same contract namespace as the SKU
 * change request that carries it.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ProductService.DataContracts
	{
	[DataContract(Namespace = "http://www.mediaportal.example/services/namespace/ProductSkuChangeRequest")]
	public class TeamDetails
			{
		[DataMember()]
		public string TeamName {
			get;
			set;
			}

		[DataMember()]
		public string TeamContactNumber {
			get;
			set;
			}

		[DataMember()]
		public int TeamSize {
			get;
			set;
			}
		}
	}
