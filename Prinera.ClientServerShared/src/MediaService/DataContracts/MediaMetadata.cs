using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using Prinera.ClientServerShared.ProductService;

namespace Prinera.ClientServerShared.MediaService.DataContracts 
{
	/// <summary>
	/// Describes a media item; it also carries an authorization token, so one instance can serve as
	/// a request.
	/// </summary>
	[DataContract(Namespace = "http://www.prinera.com/services/namespace/MediaMetadata")]
	public class MediaMetadata : AuthorizedRequest
	{
		/// <summary>
		/// Defaults start with empty lists and strings and owner-only privacy, so a new item is
		/// private until changed.
		/// </summary>
		public MediaMetadata()
		{
			this.Tags = new List<string>();
			this.AllowedRecipients = new List<Recipient>();
			this.AllowedGroups = new List<RecipientGroup>();

			Title = String.Empty;
			Description = String.Empty;
            MediaPrivacy = MediaPrivacyType.OwnerOnly;
		}

		[DataMember]
		public Guid MediaId;

		[DataMember]
		public string Title;

		[DataMember]
		public MediaServiceMediaType Type;

		[DataMember]
		public MediaExpirationType MediaExpiration;

		[DataMember]
		public ProductService.MediaPrivacyType MediaPrivacy;

		[DataMember]
		public string Description;

		/// <summary>
		/// Duration is in whole seconds; fractions are lost.
		/// </summary>
		[DataMember]
		public int MediaDurationSeconds;

		[DataMember]
		public int MediaWidth
		{
			get;
			set;
		}

		[DataMember]
		public int MediaHeight
		{
			get;
			set;
		}

		/// <summary>
		/// Size in bytes; long allows files above 2 GB.
		/// </summary>
		[DataMember]
		public long MediaSize;

		[DataMember]
		public List<string> Tags;

		[DataMember]
		public DateTime CreatedOn
		{
			get;
			set;
		}

		[DataMember]
		public DateTime UpdatedOn
		{
			get;
			set;
		}

		/// <summary>
		/// Workflow identifier to relate media uploaded from a common event.
		/// </summary>
		[DataMember]
		public string MediaWorkflowId
		{
			get;
			set;
		}

        /// <summary>
        /// Recording Session associated with the media.
        /// </summary>
        [DataMember]
        public Guid RecordingSessionId
        {
            get;
            set;
        }

        /// <summary>
        /// Describes if a media file is the secondary media file used to facilitate a recording "workflow" or the primary file that has been made ready for playback.
        /// </summary>
        [DataMember]
        public bool IsPrimaryMedia
        {
            get;
            set;
        }

		[DataMember]
		public string MediaThumbnailUri
		{
			get;
			set;
		}

		[DataMember]
		public int LikeCount;

		[DataMember]
		public int ViewCount;

		[DataMember]
		public string OriginalMediaAccessUri
		{
			get;
			set;
		}

		[DataMember]
		public List<Recipient> AllowedRecipients;

		[DataMember]
		public List<RecipientGroup> AllowedGroups;

        /// <summary>
        /// Sent under the name Channels, so the wire name differs from the field name.
        /// </summary>
        [DataMember(Name = "Channels")]
        public ChannelDetailsREST[] ChannelArray;

		/// <summary>
		/// Used for display and logging; it joins Title and Description with a space.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} {1}", Title, Description);
		}
	}

}
