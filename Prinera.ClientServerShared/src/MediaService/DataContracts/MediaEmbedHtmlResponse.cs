/*
 * Pairs a media id with its HTML embed code as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts
	{
	[DataContract(Namespace = "http://www.mediaportal.example/services/namespace/MediaEmbedHtmlResponse")]
	public class MediaEmbedHtmlResponse
			{
		[DataMember()]
		public Guid MediaId;

		[DataMember()]
		public String MediaHtmlEmbedCode;

		#region Overloads

		/// <summary>
		/// Not a data member; it joins the id and the embed code with one space, and a null code
		/// prints as empty.
		/// </summary>
		public override string ToString()
				{
				return String.Format("{0} {1}",
						MediaId,
						MediaHtmlEmbedCode
						);
				}
		#endregion
		}
	}
