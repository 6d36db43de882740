/*
 * Authorized request that names one recording session by its Guid, sent as a mandatory header.
 */
using System;
using System.ServiceModel;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
	{
	[MessageContract]
	public class RecordingSessionRequestMessage : AuthorizedRequestMessage
			{
		[MessageHeader(MustUnderstand = true)]
		public Guid RecordingSessionId;

		public RecordingSessionRequestMessage()
				: base()
				{
				}
		}
	}
