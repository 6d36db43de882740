/*
 * Lists social networking sites numbered by declaration order: Facebook 0, GooglePlus 1, Twitter
 * 2, LinkedIn 3.
 */
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.Properties;
using Prinera.ClientServerShared.ServiceResponse;

namespace Prinera.ClientServerShared.Utilities
{
    #region EnumerationTypes   
    public enum SocialNetworkingSiteType
    {
        Facebook = 0,
        GooglePlus,
        Twitter,
        LinkedIn,
    }
    #endregion
}
