/*
 * Sharing view contract: copy link or embed code, email, or share to a SocialNetworkingSiteType,
 * with title, link, duration and upload fields.
 */
using Prinera.ClientServerShared.Utilities;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IMediaSharingViewModel
    {
        void CopyLink();
        void CopyEmbedCode();
        void Email();
        void ShareSocially( SocialNetworkingSiteType socialMedia );
        string Destination { get; set; }
        string Title { get; set; }
        string Link { get; set; }
        string Duration { get; set; }
        bool IsUploaded { get; set; }
    }
}
