/*
 * Upload request that adds an upload timestamp header to the media transfer request and builds a
 * long diagnostic string from its own fields and the metadata.
 */
using Prinera.ClientServerShared.MediaService.DataContracts;
using System;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class UploadMediaRequestMessage : MediaTransferRequestMessage
			{
		#region Properties

		[MessageHeader(MustUnderstand = true)]
		public DateTime MediaUploadDate;

		#endregion

		public UploadMediaRequestMessage()
				: base()
				{
				// Stamped in UTC at construction, so unless a caller overwrites it the value
				// records when the object was created, not when it was sent.
				MediaUploadDate = DateTime.UtcNow;
				}

		public override string ToString()
				{
				// Dereferences MediaDetails directly, so this throws if it has been set to null
				// after the base constructor filled it. Null hash, description and title print as
				// empty, and a null recipient list prints as the word null.
				string response = "MediaDetails.IsPrimaryMedia: " + MediaDetails.IsPrimaryMedia + " IsThumbnail: "
						+ IsThumbnail + " Md5Hash: " + ((Md5Hash == null) ? string.Empty : Md5Hash)
						+ " MediaFlavor: " + MediaFlavor + " MediaSizeBytes: " + MediaSizeBytes
						+ " MediaUploadDate: " + MediaUploadDate + " CreatedOn" + MediaDetails.CreatedOn + " Description"
						+ ((MediaDetails.Description == null) ? string.Empty : MediaDetails.Description)
						+ " LikeCount" + MediaDetails.LikeCount + " MediaDurationSeconds:" + MediaDetails.MediaDurationSeconds
						+ " MediaExpiration" + MediaDetails.MediaExpiration + " MediaId: " + MediaDetails.MediaId
						+ " MediaPrivacy: " + MediaDetails.MediaPrivacy + " MediaSize: " + MediaDetails.MediaSize
						+ " RecordingSessionId: " + MediaDetails.RecordingSessionId + " Title: "
						+ ((MediaDetails.Title == null) ? string.Empty : MediaDetails.Title) + " Type: "
						+ MediaDetails.Type + " UpdatedOn: " + MediaDetails.UpdatedOn + " ViewCount: "
						+ MediaDetails.ViewCount + " Width: " + MediaDetails.MediaWidth + " Height: "
						+ MediaDetails.MediaHeight + " AllowedRecipients (count):"
						+ ((MediaDetails.AllowedRecipients == null) ? "null" :
								MediaDetails.AllowedRecipients.Count.ToString());

				// Recipients are listed only when there is at least one; each adds its name, its
				// email in angle brackets and a semicolon, with no space between entries.
				if (MediaDetails.AllowedRecipients != null && MediaDetails.AllowedRecipients.Count > 0)
						{
						response += " Allowed Recipients:";
						foreach (var item in MediaDetails.AllowedRecipients)
								response += item.Name + " <" + item.Email + ">;";
						}

				return response;
				}
		}
	}
