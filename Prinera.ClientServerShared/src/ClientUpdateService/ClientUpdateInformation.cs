/*
 * Tells a client which version to update to, where the update binary is located and that binary's
 * MD5 hash string. GetClientUpdateInformation returns it.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ClientUpdateService
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/ClientUpdateInformation")]
	public class ClientUpdateInformation
	{
		public ClientUpdateInformation()
		{
		}

		[DataMember]
		public string NewClientVersion
		{
			get;
			set;
		}

		[DataMember]
		public string ClientUpdateBinaryMD5Hash
		{
			get;
			set;
		}

		[DataMember]
		public string ClientUpdateBinaryLocationUri
		{
			get;
			set;
		}
	}
}
