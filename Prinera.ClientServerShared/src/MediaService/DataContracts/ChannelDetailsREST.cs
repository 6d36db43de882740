/*
 * Holds one channel's details as a data contract, including its media list, logo URL, media count
 * and privacy type.
 */
using Prinera.ClientServerShared.ProductService;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts
	{
	[DataContract(Namespace = "http://www.mediaportal.example/services/namespace/ChannelDetailsREST")]
	public class ChannelDetailsREST
			{
		[DataMember()]
		public long Id;

		[DataMember()]
		public string Name;

		[DataMember()]
		public string Description;

		[DataMember()]
		public bool IsDisabled;

		[DataMember()]
		public bool IsPrivate;

		[DataMember()]
		public string Url
				{
				get;
				set;
				}

		[DataMember()]
		public List<MediaMetadata> MediaList
				{
				get;
				set;
				}

		[DataMember()]
		public string LogoImageUrl
				{
				get;
				set;
				}

		/// <summary>
		/// With no Name on the attribute, the wire member name is the lower-case mediaCount exactly
		/// as declared, so renaming the property changes it.
		/// </summary>
		[DataMember()]
		public int mediaCount
				{
				get;
				set;
				}

		[DataMember()]
		public MediaPrivacyType PrivacyType
				{
				get;
				set;
				}
		}
	}
