/*
 * Both methods ignore their cancellation token and return null in place of a Vimeo or YouTube
 * authentication response.
 */
using System.Threading;
using static Prinera.Utilities.Vimeo.AuthenticationService;

namespace Prinera.Client.Partner.Self.ViewModel
{
    using Youtube = Prinera.Utilities.Youtube.AuthenticationService.YoutubeAuthResponse;
    
    public class AuthInteractions
    {
        public VimeoAuthResponse Vimeo(CancellationToken abortToken)
        {
            return null;
        }

        public Youtube Youtube(CancellationToken abortToken)
        {
            return null;
        }
    }
}
