/*
 * Describes what a product plan allows. It covers the SKU, video length, storage and bandwidth
 * limits with their usage, and recording qualities. It also holds client feature switches, partner
 * details, role, sharing and upload toggles, branding and the transcoding service URL.
 */
using Prinera.ClientServerShared.ProductService.Partners.Ensemble;
using Prinera.ClientServerShared.ProductService.Partners.Ixnelix;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Prinera.ClientServerShared.ProductService.DataContracts
	{
	[DataContract]
	public class ProductFeatureDefinition
			{
		/// <summary>
		/// All six sharing and upload toggles start true, while UseCustomLogo and every other
		/// member keeps its type default. Deserialization skips constructors, so a received object
		/// carries only what was sent.
		/// </summary>
		public ProductFeatureDefinition()
				{
				EnableShareToFacebook = true;
				EnableShareToGoogle = true;
				EnableShareToLinkedIn = true;
				EnableShareToTwitter = true;
				EnableUploadToYoutube = true;
				EnableUploadToVimeo = true;
				}

		[DataMember()]
		public ProductSku CurrentProductSku {
			get;
			set;
			}

		[DataMember()]
		public int MaxVideoLengthSecs {
			get;
			set;
			}

		/// <summary>
		/// Each limit is paired with its used counter as a long of the same type, but nothing here
		/// compares the two.
		/// </summary>
		[DataMember()]
		public long StorageLimit {
			get;
			set;
			}

		[DataMember()]
		public long StorageUsed {
			get;
			set;
			}

		[DataMember()]
		public long BandwidthLimit {
			get;
			set;
			}

		[DataMember()]
		public long BandwidthUsed {
			get;
			set;
			}

		[DataMember()]
		public int CameraRecordingQuality {
			get;
			set;
			}

		[DataMember()]
		public int ScreenRecordingQuality {
			get;
			set;
			}

		/// <summary>
		/// Left null by the constructor, so callers must check it before reading its switches.
		/// </summary>
		[DataMember()]
		public ClientFeature ClientFeature {
			get;
			set;
			}

		/// <summary>
		/// Also null unless set by a caller or present in the received data.
		/// </summary>
		[DataMember()]
		public PartnerDetails PartnerDetails {
			get;
			set;
			}

		[DataMember()]
		public string UserRole {
			get;
			set;
			}

		[DataMember()]
		public bool EnableShareToFacebook {
			get;
			set;
			}


		[DataMember()]
		public bool EnableShareToGoogle {
			get;
			set;
			}


		[DataMember()]
		public bool EnableShareToTwitter {
			get;
			set;
			}


		[DataMember()]
		public bool EnableShareToLinkedIn {
			get;
			set;
			}

		[DataMember()]
		public bool UseCustomLogo {
			get;
			set;
			}

		[DataMember()]
		public string CustomLogoUri {
			get;
			set;
			}

		//
		// Summary:
		//     Sets the default media upload option by the client when a new recording has
		//     to be uploaded.
		[DataMember()]
		public MediaPrivacyType DefaultMediaPrivacy {
			get;
			set;
			}

		[DataMember()]
		public string TranscodingServiceUrl {
			get;
			set;
			}
		[DataMember()]
		public bool EnableUploadToYoutube {
			get;
			set;
			}

		[DataMember()]
		public bool EnableUploadToVimeo {
			get;
			set;
			}
		}

	}
