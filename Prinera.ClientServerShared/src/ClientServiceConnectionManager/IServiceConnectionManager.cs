namespace Prinera.ClientServerShared.ClientServiceConnectionManager
{
	/// <summary>
	/// Custom pairs with the server base uri passed to Initialize.
	/// </summary>
	public enum ServerEnvironmentType
	{
		Production,
		Staging,
		Development,
		Custom
	}

	/// <summary>
	/// Preference order of service types to communicate
	/// </summary>
	public enum WebServiceProtocol
	{
		SOAP,
		REST
	}

	/// <summary>
	/// The explicit values tie each service to a fixed number, so reordering must not change them.
	/// </summary>
	public enum WebServiceType
	{
		ClientAuthentication = 0,
		ClientUpdates = 1,
		ClientDiagnostics = 2,
		MediaMetadata = 3,
		MediaTransfer = 4,
		Product = 5
	}

	/// <summary>
	/// Interface to manage connection information for the client references during service communications
	/// </summary>
	public interface IServiceConnectionManager
	{
		ServerEnvironmentType EnvironmentType
		{
			get;
		}

		/// <summary>
		/// Call this before requesting any uri.
		/// </summary>
		void Initialize(ServerEnvironmentType serverEnvironmentType, string serverBaseUri = null);

		string GetWebsiteBaseUri(bool useHttps = false);

		string GetWebserviceBaseUri(bool useHttps = false);

		string GetWebServiceUri(WebServiceType webServiceType, WebServiceProtocol protocol, bool useHttps = false);
	}
}
