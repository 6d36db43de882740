/*
 * Sends a recording session's edited metadata to the media metadata service, and deletes the
 * server copies of the session's uploaded recordings. Both methods resolve the service through the
 * injected factory on every call. Each request gets a fresh authorization token from the security
 * manager. The result is the service's numeric error code, with zero meaning no error.
 */
using System;
using System.Linq;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ProductService;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.ViewModel.MediaManager
{
    public class MediaMetadataUpdater : IUpdateMetadata
    {
        private readonly Func<IMediaMetadataService> _metadataService;
        private readonly ISecurityManager _securityManager;

        /// <summary>
        /// The service is passed as a factory, so it is resolved when each call is made rather than
        /// at construction.
        /// </summary>
        public MediaMetadataUpdater(Func<IMediaMetadataService> metadataService, ISecurityManager securityManager)
        {
            _metadataService = metadataService;
            _securityManager = securityManager;
        }

        public int Update(RecordingSessionMetadata metadata)
        {
            // AllowedEmails is one comma-separated string. For example, "one, two" becomes two
            // recipients, "one" and "two", with the spaces trimmed. A null or empty value leaves
            // AllowedRecipients null, not an empty list. Guid.Parse throws if the primary media ID
            // is not a GUID.
            var emails = metadata.ExtensionData.GetValue<string>("AllowedEmails");
            var details = new MediaMetadata
            {
                MediaId = Guid.Parse(metadata.GetPrimaryMediaInfo().ID),
                Title = metadata.Title,
                Description = metadata.Description,
                MediaPrivacy = metadata.ExtensionData.GetValue<MediaPrivacyType>("Privacy"),
                MediaExpiration = metadata.ExtensionData.GetValue<MediaExpirationType>("MediaExpiration"),
                AllowedRecipients = string.IsNullOrEmpty(emails) ? null : emails.Split(',').Select(x => new Recipient { Email = x.Trim() }).ToList()
            };

            // Only the response's error code is passed back; the rest of the response is dropped.
            return _metadataService().EditMediaMetadata(new EditMediaRequest { AuthorizationToken = _securityManager.PrepareAuthorizationToken(), MediaId = details.MediaId, MediaDetails = details }).Error.Code;
        }

        public int ServerDelete(RecordingSessionMetadata metadata)
        {
            // Only recordings marked Uploaded have a server copy to remove. The loop stops at the
            // first non-zero error code, so later recordings are not deleted. A session with no
            // uploaded recordings returns 0 without making any call.
            foreach (var media in metadata.Recordings.Where(x => x.UploadState == UploadState.Uploaded))
            {
                var response = _metadataService().DeleteMediaMetadata(new MediaMetadataRequest { AuthorizationToken = _securityManager.PrepareAuthorizationToken(), MediaId = Guid.Parse(media.ID) });
                if (response.Error.Code != 0)
                {
                    return response.Error.Code;
                }
            }
            return 0;
        }
    }
}
