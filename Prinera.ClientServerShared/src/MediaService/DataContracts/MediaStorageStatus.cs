/*
 * Reports storage and bandwidth limits and their usage, each as a byte count; nothing here
 * computes what remains.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts
{
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/MediaStorageStatus")]
	public class MediaStorageStatus
	{
		[DataMember]
		public long StorageLimitBytes;

		[DataMember]
		public long StorageUsedBytes;

		[DataMember]
		public long BandwidthLimitBytes;

		[DataMember]
		public long BandwithUsedBytes;
	}
}
