using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	/// <summary>
	/// One part of a split file sent for transcoding. These three fields are sent as
	/// message headers.
	/// </summary>
	[MessageContract]
	public class TranscodeUploadMediaRequestMessage : UploadMediaRequestMessage
			{
		#region Properties
		//
		// Summary:
		//     Complete source media file name with extension, eg. triangle.y4m
		[MessageHeader]
		public string OriginalFileName;

		//
		// Summary:
		//     Number of the media file part in the sequential number of the split file parts
		[MessageHeader]
		public int FilePartNo;

		//
		// Summary:
		//     Total number of media file parts that the original file was split into.
		[MessageHeader]
		public int TotalNoOfParts;

		#endregion
		/// <summary>
		/// Extends the base upload description with part numbering, e.g. "FilePartNo:2
		/// TotalNoOfParts:5".
		/// </summary>
		public override string ToString()
				{
				return base.ToString() + " OriginalFileName:" + OriginalFileName + " FilePartNo:" + FilePartNo + " TotalNoOfParts:" + TotalNoOfParts;
				}
		}
	}
