/*
 * Authorized request naming one media item by its Guid, sent as a mandatory header beside the
 * inherited token.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class MediaRequestMessage : AuthorizedRequestMessage
			{
		[MessageHeader(MustUnderstand = true)]
		public Guid MediaId;
		public MediaRequestMessage()
				: base()
				{
				}
		}
	}
