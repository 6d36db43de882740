using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	/// <summary>
	/// One part of a split file sent for transcoding. These three fields carry no header
	/// attributes, so they are not sent as headers.
	/// </summary>
	[MessageContract]
	public class TranscodeUploadMediaRequestMessage : UploadMediaRequestMessage
			{
		#region Properties
		//
		// Summary:
		//     Complete source media file name with extension, eg. triangle.y4m
		public string OriginalFileName;

		//
		// Summary:
		//     Number of the media file part in the sequential number of the split file parts
		public int FilePartNo;

		//
		// Summary:
		//     Total number of media file parts that the original file was split into.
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
