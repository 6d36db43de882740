/*
 * Negative error codes for general, encryption, signature and public-key authentication failures.
 */
namespace Prinera.ClientServerShared.ClientAuthenticationService 
{
	public enum AuthenticationError
	{
		GeneralError = -1,
		GeneralEcnryptionError = -49,
		InvalidSignature = -50,
		InvalidPublicKey = -51,
	}
}
