/*
 * Drives the sharing screen shown for a recording by deriving a title, a formatted duration and a
 * share link from recording metadata, then letting the user copy the link or embed code, email it,
 * open a social share URL and pick channels. Construction sets Destination, which chooses Link,
 * which in turn sets IsUploaded. When the metadata carries a URL, the constructor loads product
 * features and starts background tasks that fill _embedCode and, for business-tier SKUs,
 * _existingChannels and ChannelData.Channels. Closing the window compares the selected channels
 * with the media's existing ones, sends add and remove requests, and then navigates to the main
 * launch view.
 */
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.ClientServerShared;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.ClientServerShared.MediaService;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using Prinera.Utilities;
using Prinera.Utilities.Localization;
using Prinera.Utilities.Networking;
using Prinera.Utilities.UI;
using Prinera.Utilities.MSOffice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinera.Client.Utilities;
using System.Windows.Forms;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Prinera.ClientServerShared.ServiceResponse;
using Prinera.ClientServerShared.Utilities;
using Prinera.Client.Views;
using System.Windows.Input;

namespace Prinera.Client.ViewModel
{
    public class MediaSharingViewModel : ViewModelBase, IMediaSharingViewModel
    {
        #region Private Fields

        /// <summary>
        /// Supplies the title, duration, URL, destination and the first recording's ID, which every
        /// service request here uses as the media ID.
        /// </summary>
        RecordingSessionMetadata _metadata;
        string _title;
        string _destination;
        string _link;
        string _duration;
        bool _isUploaded;
        string _embedCode;
        /// <summary>
        /// The constructor replaces this null with a loading placeholder before any background task
        /// starts, so the tasks always find an object to fill.
        /// </summary>
        ChannelData _channelData = null;
        ILogger _logger;
        /// <summary>
        /// Set by the channel-loading task. It stays null when that task never runs or throws
        /// before assigning, and CloseWindow then skips the channel update.
        /// </summary>
        IEnumerable<ChannelDetailsREST> _existingChannels;

        /// <summary>
        /// Loaded only when the metadata has a URL; while it is null every EnableShare flag reads
        /// false.
        /// </summary>
        ProductFeatureDefinition _productDefinition;

        /// <summary>
        /// True for the Business, BusinessMonthly and Enterprise SKUs, and gates both channel
        /// loading and channel updates.
        /// </summary>
        bool _isAuthorizedBusinessSku;
        #endregion

        #region Public Properties

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                FirePropertyChangedEvent("Title");
            }
        }

        public string Destination
        {
            get { return _destination; }
            set
            {
                _destination = value;
                // A missing destination counts as a Prinera upload, so the link falls back to the
                // metadata URL.
                if (string.IsNullOrEmpty(_destination)) _destination = "PRINERA";
                FirePropertyChangedEvent("Destination");

                // This switch runs after the change event, so listeners see Destination change
                // before Link. VIMEO reads its link from extension data, and every other value,
                // PRINERA included, uses the metadata URL, so _metadata must be assigned before
                // this setter runs.
                switch (_destination)
                {
                    case "VIMEO":
                        Link = _metadata.ExtensionData.GetValue<string>("PRINERA_VIMEO_URL");
                        break;
                    default:
                        Link = _metadata.URL;
                        break;
                }
            }
        }

        public string Link
        {
            get { return _link; }
            set
            {
                _link = value;
                // Any non-empty link counts as uploaded, and the IsUploaded change event fires
                // before the Link event.
                IsUploaded = !string.IsNullOrEmpty(_link);
                FirePropertyChangedEvent("Link");
            }
        }

        public string Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                FirePropertyChangedEvent("Duration");
            }
        }

        public bool IsUploaded
        {
            get { return _isUploaded; }
            set
            {
                _isUploaded = value;
                FirePropertyChangedEvent("IsUploaded");
            }
        }

        public bool IsAuthorizedBusinessSku
        {
            get => _isAuthorizedBusinessSku;
            set
            {
                _isAuthorizedBusinessSku = value;
                FirePropertyChangedEvent("IsAuthorizedBusinessSku");
            }
        }        

        public ChannelData ChannelData
        {
            get => _channelData;
            set
            {
                _channelData = value;
                FirePropertyChangedEvent("ChannelData");
            }
        }
        #endregion

        #region Sharing Commands

        public bool EnableShareToFacebook => _productDefinition?.EnableShareToFacebook ?? false;

        public bool EnableShareToGoogle => _productDefinition?.EnableShareToGoogle ?? false;

        public bool EnableShareToTwitter => _productDefinition?.EnableShareToTwitter ?? false;

        public bool EnableShareToLinkedIn => _productDefinition?.EnableShareToLinkedIn ?? false;

        /// <summary>
        /// True only when the definition is loaded and at least one of the four networks is
        /// enabled.
        /// </summary>
        public bool EnableShare => _productDefinition != null && (_productDefinition.EnableShareToFacebook || _productDefinition.EnableShareToGoogle || _productDefinition.EnableShareToTwitter || _productDefinition.EnableShareToLinkedIn);
        #endregion

        /// <summary>
        /// Each read builds a new command, and the always-true predicate keeps it permanently
        /// enabled.
        /// </summary>
        public ICommand CloseWindowCommand
        {
            get
            {
                return
                    new DelegateCommand(CloseWindow,
                        () => true);
            }
        }

        private string GetMediaTitle()
        {
            // A 25-character title becomes its first 20 characters plus "...", 23 in all, while a
            // title of exactly 20 characters is kept whole.
            return _metadata.Title.Length > 20 ? $"{_metadata.Title.Substring(0, 20)}..." : _metadata.Title;
        }

        /// <summary>
        /// Runs on a background task started by the constructor and requests the embed HTML for the
        /// first recording.
        /// </summary>
        private string GetHtmlEmbedCode()
        {
            var security = AppComposer.Resolve<ISecurityManager>();
            var authorizationToken = security.PrepareAuthorizationToken();

            var request = new MediaRequestMessage
            {
                MediaId = Guid.Parse(_metadata.Recordings.First().ID),
                AuthorizationToken = authorizationToken
            };

            MediaEmbedHtmlResponseMessage response = WebServiceProxyHelper.GetMediaTransferServiceProxy().GetHtmlEmbedCode(request);
            // A missing error or a code of 0 counts as success. Any other code yields an empty
            // string, which CopyEmbedCode reports as not available.
            return response.ReturnError == null || response.ReturnError.Code == 0 ? response.MediaHTMLEmbedCode : String.Empty;
        }        

        private void CloseWindow()
        {
            //Update channels with the media as authorized user

            if (!string.IsNullOrEmpty(_metadata.URL) && _isAuthorizedBusinessSku && _existingChannels != null && ChannelData.Channels != null)
            {
                UpdateChannelsWithMedia();
            }                

            // Navigation follows the synchronous update calls whether or not they succeeded,
            // because UpdateChannelsWithMedia logs its exceptions instead of rethrowing them.
            MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
        }

        #region Publicly usable commands

        public void CopyLink()
        {
            // With no link there is nothing to copy, so the user gets no notification either.
            if (string.IsNullOrEmpty(Link)) return;

            if (ClipboardHelper.SetText(Link))
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Information, "Link copied", "Link copied", 0);
            }
            else
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, "Couldn't copy link to the clipboard", "Couldn't copy link to the clipboard", 0);
            }
        }

        public void CopyEmbedCode()
        {
            //Allow embed only for prinera as share destination
            if (Destination != "PRINERA") return;

            // _embedCode is still null when the background fetch hasn't finished or has failed,
            // and both cases show the same "not available" message.
            if (string.IsNullOrEmpty(_embedCode))
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, "Embed code not available. Please try again later", "Embed code not available. Please try again later", 0);
            }
            else
            {
                if (ClipboardHelper.SetText(_embedCode))
                {
                    MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Information, "Embed Code copied", "Embed Code copied", 0);

                }
                else
                {
                    MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, "Couldn't copy Embed Code to the clipboard", "Couldn't copy Embed Code to the clipboard", 0);
                }
            }
        }

        public void Email()
        {
            if (string.IsNullOrEmpty(Link)) return;
            try
            {
                // Vimeo links get a fixed subject, and Prinera links get the localized one.
                string subject = Destination == "PRINERA" ? "S_SharingEmailSubjectLine".GetValue() : "Vimeo Video";
                // The link is passed to the mail helper along with the subject chosen above.
                MailHelper.LaunchNewMessage(subject, Link);
                
            }
            catch (Exception e)
            {
                // Any failure to launch the mail client is shown to the user and logged, not
                // rethrown.
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, "S_MediaSharingEmailTitle".GetValue(), "S_MediaSharingEmail".GetValue(), 0);
                AppComposer.Resolve<ILogger>().LogError("Unable to send email. Couldn't find default mail client.", e);
            }
        }

        #endregion

        public MediaSharingViewModel(RecordingSessionMetadata clientMediaMetadata)
        {
            // Order matters here: _metadata is assigned before Duration, Title and Destination,
            // which all read it.
            _logger = AppComposer.Resolve<ILogger>();

            _metadata = clientMediaMetadata;

            MainViewModel.Current.TitleBarMessageText = "S_MediaSharing".GetValue();
            var span = TimeSpan.FromSeconds(_metadata.Duration);
            // Only the Hours, Minutes and Seconds components are used, so whole days drop out. For
            // example, 3725 s gives 01:02:05, but 90000 s (25 h) gives 01:00:00.
            Duration = string.Format($"{span.Hours.ToString("00")}:{span.Minutes.ToString("00")}:{span.Seconds.ToString("00")}");
            Title = $"{GetMediaTitle()} is available at";

            // An absent or empty value becomes PRINERA through the Destination setter.
            Destination = _metadata.ExtensionData.GetValue<string>("PRINERA_UPLOAD_DEST");         

            // The placeholder shows a loading state. Without a URL nothing ever clears IsLoading,
            // because neither background task is started.
            ChannelData = new ChannelData()
            {
                IsLoading = true,
                HasChannels = false
            };
            

            //Set social sharing enable/disable value
            if (!string.IsNullOrEmpty(_metadata.URL))
            {
                _productDefinition = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");

                // Only these three SKUs unlock channel handling. Every other SKU still gets the
                // embed-code fetch and the social flags.
                IsAuthorizedBusinessSku = _productDefinition.CurrentProductSku == ProductSku.Business || _productDefinition.CurrentProductSku == ProductSku.BusinessMonthly || _productDefinition.CurrentProductSku == ProductSku.Enterprise;


                //Fetch embed code
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        _embedCode = GetHtmlEmbedCode();                        
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("Error when fetching embed code. " + ex.Message, ex);
                        UIAccessHelper.SafeInvoke(
                                    () =>
                                    {
                                        MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, "Error when fetching embed code", "Error when fetching embed code", 0);
                                    });
                    }                   
                });
                if (IsAuthorizedBusinessSku)
                {
                    // Both service calls run on the background thread, and only the changes to the
                    // bound ChannelData go through SafeInvoke.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            _existingChannels = GetMediaChannels();
                            var channelList = GetAllChannelsForUser();

                            UIAccessHelper.SafeInvoke(
                                    () =>
                                    {
                                        if (channelList != null)
                                        {
                                            // Each of the user's channels becomes a model entry,
                                            // pre-selected when its Id appears among the media's
                                            // existing channels. For example, with user channels
                                            // {1,2,3} and existing channels {2}, only channel 2
                                            // starts selected, so the initial selection matches
                                            // the server and the diff on close starts empty.
                                            ChannelData.Channels = channelList.Select(x => new Model.Channel()
                                            {
                                                Id = x.Id,
                                                Name = x.Name,
                                                Description = x.Description,
                                                IsDisabled = x.IsDisabled,
                                                IsPrivate = x.IsPrivate,
                                                IsSelected = _existingChannels.FirstOrDefault(y => y.Id == x.Id) != null
                                            }).ToList();

                                            ChannelData.HasChannels = ChannelData.Channels.Any();
                                        }
                                        // IsLoading is cleared even when the list is null, which
                                        // leaves Channels null and HasChannels false, so
                                        // CloseWindow skips the update.
                                        ChannelData.IsLoading = false;
                                    });
                        }
                        catch(Exception ex)
                        {
                            _logger.LogError("Error when fetching channel data - " + ex.Message, ex);
                            UIAccessHelper.SafeInvoke(
                                    () =>
                                    {
                                        // Clearing IsLoading stops the UI from waiting.
                                        // _existingChannels may already be set when only the
                                        // second call failed, but Channels stays null.
                                        ChannelData.IsLoading = false;
                                        MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, "Error when fetching channel data", "Error when fetching channel data", 0);
                                    });
                        }

                    });
                }
            }

        }

        #region Social Media Share

        public void ShareSocially(SocialNetworkingSiteType socialMedia)
        {
            var webSiteBaseUri = AppComposer.Resolve<IServiceConnectionManager>().GetWebsiteBaseUri(false);
            // The URL carries the network as its integer enum value and the first recording's ID
            // as mediaid, under the website base URI obtained without the flag set.
            string shareUrl = $"{webSiteBaseUri}/Video/MediaShare/?sntype={(int)socialMedia}&mediaid={_metadata.Recordings.First().ID}";

            //Launch the URL using default browser
            Prinera.Utilities.WebBrowser.WebBrowser.LaunchUrlUsingDefaultWebBrowser(shareUrl);
        }
        #endregion
        #region Media Channels

        private IMediaTransferService MediaTransferServiceProxy
        {
            // Each read asks the helper for the proxy, and the property keeps no instance of its
            // own.
            get
            {
                return WebServiceProxyHelper.GetMediaTransferServiceProxy();
            }
        }

        private IMediaMetadataService MediaMetadataServiceProxy
        {
            get
            {
                return WebServiceProxyHelper.GetMediaMetadataService();
            }
        }

        private IEnumerable<ChannelDetailsREST> GetMediaChannels()
        {
            var security = AppComposer.Resolve<ISecurityManager>();
            var authorizationToken = security.PrepareAuthorizationToken();

            var mediaTagsRequest = new MediaMetadataRequest
            {
                MediaId = Guid.Parse(_metadata.Recordings.First().ID),
                AuthorizationToken = authorizationToken
            };

            var response = MediaMetadataServiceProxy.GetMediaMetadata(mediaTagsRequest);

            // On a non-zero error code this returns an empty array, so every channel starts
            // unselected and a later close treats them all as additions.
            return response.Error == null || response.Error.Code == 0 ? response.ResponsePayloadObject.ChannelArray : new ChannelDetailsREST[0];            
        }        

        private IEnumerable<ChannelDetailsMessage> GetAllChannelsForUser()
        {
            var security = AppComposer.Resolve<ISecurityManager>();
            var authorizationToken = security.PrepareAuthorizationToken();

            var request = new AuthorizedRequestMessage
            {
                AuthorizationToken = authorizationToken
            };

            var response = MediaTransferServiceProxy.GetChannelList(request);
            // On a non-zero error code this returns an empty array, which the loading task turns
            // into an empty Channels list with HasChannels false.
            return response.ReturnError == null || response.ReturnError.Code == 0 ? response.ChannelArray : new ChannelDetailsMessage[0];
        }

        private void UpdateChannelsWithMedia()
        {
            try
            {
                // When offline, a warning is shown and no requests are sent. Because CloseWindow
                // navigates away right after, the selections are lost.
                if (!ConnectionStatus.IsAvailable)
                {
                    var message = LocalizationManager.GetValue("S_NoInternetConnection");

                    MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Warning,
                        message,
                                                              message, 0);
                    
                    return;
                }
                var existingChannelIds = _existingChannels.Select(x => x.Id).ToArray();

                // Example: with existing {1,2}, selected {2,3} and unselected {1,4}, the add list
                // is {3} and the remove list is {1}. Channel 4 is left alone because it was never
                // attached. Except and Intersect also drop duplicate Ids.
                var additionalChannelIds = ChannelData.Channels.Where(x => x.IsSelected).Select(x => x.Id).Except(existingChannelIds).ToList();

                var channelsToRemove = ChannelData.Channels.Where(x => !x.IsSelected).Select(x => x.Id).Intersect(existingChannelIds).ToList();

                // Adding runs before removing. If the add call throws, the catch below skips the
                // removal, but an add that only returns an error code still lets the removal
                // proceed.
                if (additionalChannelIds.Any())
                {
                    AddMediaToChannels(additionalChannelIds);
                }

                if (channelsToRemove.Any())
                {
                    RemoveMediaFromChannels(channelsToRemove);
                }
            }
            catch(Exception ex)
            {
                // Exceptions are only logged here, with no user notification, so a failed update
                // is visible only in the log.
                _logger.LogError("Error when updating channels - " + ex.Message, ex);
            }

           
        }

        private void RemoveMediaFromChannels(List<long> channelsToRemove)
        {
            var security = AppComposer.Resolve<ISecurityManager>();
            var authorizationToken = security.PrepareAuthorizationToken();

            var request = new MediaToChannelRequest
            {
                AuthorizationToken = authorizationToken,
                ChannelIdList = channelsToRemove.ToArray(),
                MediaId = Guid.Parse(_metadata.Recordings.First().ID)
            };

            var response = MediaTransferServiceProxy.RemoveMediaFromChannel(request);

            // A failure means a non-null error with a non-zero code. The user sees a localized
            // message, and the server's Details text is logged wrapped in an Exception.
            if(response.Error != null && response.Error.Code != 0)
            {
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                                               "S_MediaChannelPublishTitle".GetValue(),
                                                               "S_MediaToChannelRemoveMessage".GetValue(), 0);
                _logger.LogError("Selected media could not be removed from one or more channels", new Exception(response.Error.Details));
            }
        }

        private void AddMediaToChannels(List<long> channelsToAdd)
        {
            var security = AppComposer.Resolve<ISecurityManager>();
            var authorizationToken = security.PrepareAuthorizationToken();

            var request = new MediaToChannelRequest
            {
                AuthorizationToken = authorizationToken,
                ChannelIdList = channelsToAdd.ToArray(),
                MediaId = Guid.Parse(_metadata.Recordings.First().ID)
            };

            // This mirrors RemoveMediaFromChannels: one request carries every new channel Id for
            // the first recording's media ID.
            var response = MediaTransferServiceProxy.AddMediaToChannel(request);

            // Same failure rule as removal: a null error or a code of 0 counts as success and
            // produces no notification.
            if (response.Error != null && response.Error.Code != 0)
            {
                var message = "S_MediaToChannelAddMessage".GetValue();
                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,
                                                               "S_MediaChannelPublishTitle".GetValue(),
                                                               message, 0);
                _logger.LogError("Selected media could not be added to one or more channels", new Exception(response.Error.Details));

            }
        }
        #endregion

    }
}
