/*
 * Authorized request to move to another product SKU under its own contract namespace. It gives the
 * billing cycle as text, the store and its transaction details, and team details.
 */
using System.Runtime.Serialization;
using Prinera.ClientServerShared.MediaService.DataContracts;

namespace Prinera.ClientServerShared.ProductService.DataContracts
	{
	[DataContract(Namespace = "http://www.mediaportal.example/services/namespace/ProductSkuChangeRequest")]
	public class ProductSkuChangeRequest : AuthorizedRequest
			{
		#region Properties
		[DataMember()]
		public ProductSku ProductSku {
			get;
			set;
			}

		[DataMember()]
		public string BillingCycle {
			get;
			set;
			}

		[DataMember()]
		public StoreType StoreType {
			get;
			set;
			}

		[DataMember()]
		public string StoreTransactionDetails {
			get;
			set;
			}

		[DataMember()]
		public TeamDetails TeamDetails {
			get;
			set;
			}      
		#endregion
		}
	}
