/*
 * Data contract for one pricing entry, linked to a SKU by id, with team size, billing cycle length
 * in days and a price kept as a string.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Prinera.ClientServerShared.ProductService.DataContracts
	{
	[DataContract]
	public class ProductPricing
			{
		public ProductPricing()
				{
				}

		[DataMember()]
		public int ProductPricingID {
			get;
			set;
			}

		[DataMember()]
		public int ProductSkuID {
			get;
			set;
			}

		[DataMember()]
		public string Name {
			get;
			set;
			}

		[DataMember()]
		public int TeamSize {
			get;
			set;
			}

		[DataMember()]
		public string PlanPrice {
			get;
			set;
			}

		[DataMember()]
		public int BillingCycleDays {
			get;
			set;
			}
		}
	}
