/*
 * Message contract whose only content is an issue Guid, sent as a SOAP header that the receiver
 * must process or else reject the message.
 */
using System;
using System.ServiceModel;

namespace Prinera.ClientServerShared.ClientDiagnosticService.MessageContract
{
	[MessageContract]
	public class ServiceIssueMessage
	{
		public ServiceIssueMessage()
		{
		}

		[MessageHeader(MustUnderstand=true)]
		public Guid IssueId
		{
			get;
			set;
		}
	}
}
