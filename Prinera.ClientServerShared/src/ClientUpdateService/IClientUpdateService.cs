using System.ServiceModel;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.ClientUpdateService
{
	/// <summary>
	/// Update and installer lookup for clients.
	/// </summary>
	[ServiceContract(Namespace = "http://www.prinera.com/services/namespace/ClientUpdateService")]
	public interface IClientUpdateService : IPingableService
	{
		/// <summary>
		/// Get uri to retrieve the new user installer when client is uninstalled.
		/// </summary>
		[OperationContract]
		ServiceResponse<string> GetNewUserInstallerLocationUri(string operatingSystem, string clientDetails);

		/// <summary>
		/// Get necessary information to retrieve the new client package for auto-update.
		/// </summary>
		[OperationContract]
		ServiceResponse<ClientUpdateInformation> GetClientUpdateInformation(string operatingSystem, string currentClientVersion, string partnerName);
	}
}
