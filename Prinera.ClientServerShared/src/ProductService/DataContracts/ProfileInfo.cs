/*
 * Data contract wrapping a single profile object so that it is exchanged as one member.
 */
using Prinera.ClientServerShared.ProductService.Partners.Ixnelix;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Prinera.ClientServerShared.ProductService.DataContracts
	{
	[DataContract]
	public class ProfileInfo
			{
		[DataMember()]
		public PrineraProfile PrineraProfile {
			get;
			set;
			}
		}
	}
