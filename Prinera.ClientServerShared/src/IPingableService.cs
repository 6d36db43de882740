/*
 * Base service contract whose Ping takes a context string; the authentication, update and media
 * metadata contracts inherit it.
 */
using System.ServiceModel;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared
{
	[ServiceContract(Namespace = "http://www.prinera.com/services/namespace/IPingableService")]
	public interface IPingableService
	{
		[OperationContract]
		SimpleServiceResponse Ping(string pingContext);
	}
}
