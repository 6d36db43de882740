using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts 
{
	/// <summary>
	/// Contact Information needed to mail a set of Content Reference.
	/// Since this is a media metadata contract, the typical scenario is to email a list of media metadata objects at the same time.
	/// </summary>
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/Recipient")]
	public class Recipient
	{
		/// <summary>
		/// Name of the recipient.
		/// </summary>
		[DataMember]
		public string Name;

		/// <summary>
		/// Email to which to mail the list of media metadata objects.
		/// </summary>
		[DataMember]
		public string Email;


		/// <summary>
		/// Returns Email, so two recipients that share a name still show apart.
		/// </summary>
		public override string ToString()
		{
			return Email;
		}
    }

}
