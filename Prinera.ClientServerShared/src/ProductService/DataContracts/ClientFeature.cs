/*
 * Data contract of client feature switches whose defaults are set in the constructor.
 */
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ProductService.DataContracts
	{
	[DataContract]
	public class ClientFeature
			{
		/// <summary>
		/// Seven switches default to true and only TagMedia defaults to false. Data-contract
		/// deserialization does not run constructors, so these defaults apply only to objects built
		/// in code.
		/// </summary>
		public ClientFeature()
				{
				UsePrineraStorage = true;
				ShareMedia = true;
				UploadMediaToPrinera = true;
				TagMedia = false;
				ShowMediaPrivacyOptions = true;
				CanEditUploadedMedia = true;
				ShowHelp = true;
				ShowVideoFaq = true;
				}

		[DataMember()]
		public bool UsePrineraStorage {
			get;
			set;
			}

		[DataMember()]
		public bool ShareMedia {
			get;
			set;
			}

		[DataMember()]
		public bool UploadMediaToPrinera {
			get;
			set;
			}

		[DataMember()]
		public bool TagMedia {
			get;
			set;
			}

		[DataMember()]
		public bool ShowMediaPrivacyOptions {
			get;
			set;
			}

		[DataMember()]
		public bool CanEditUploadedMedia {
			get;
			set;
			}

		[DataMember()]
		public bool ShowHelp {
			get;
			set;
			}

		[DataMember()]
		public bool ShowVideoFaq {
			get;
			set;
			}
		}
	}
