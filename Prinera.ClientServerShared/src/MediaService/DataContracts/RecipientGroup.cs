/*
 * Named group of recipients, whose ToString returns the group name.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Prinera.ClientServerShared.MediaService.DataContracts
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/RecipientGroup")]
	public class RecipientGroup
	{
		public RecipientGroup()
		{
			// Starting with an empty list lets callers add recipients without a null check.
			// Data-contract deserialization skips this constructor.
			this.AllowedRecipients = new List<Recipient>();
		}

		[DataMember]
		public string Name;

		[DataMember]
		public List<Recipient> AllowedRecipients;

		public override string ToString()
		{
			return Name;
		}
	}
	
}
