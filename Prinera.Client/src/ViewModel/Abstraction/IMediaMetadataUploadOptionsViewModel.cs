/*
 * Contract for the upload-options view: commands to upload, save metadata or cancel, plus
 * read-only metadata and recording time text. Connectivity and upload state come as paired
 * positive and negative flags, such as IsConnectedToInternet with IsNotConnectedToInternet, each
 * settable on its own. Privacy, organization, library and workflow choices each pair an observable
 * list with a selected item, and organization, library and workflow also have an enabled flag.
 */
using Prinera.Client.Model;
using Prinera.ClientServerShared.MediaService;
using Prinera.Contracts.Metadata;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IMediaMetadataUploadOptionsViewModel
    {
        event EventHandler<EventArgs> ResetFocus;
        ICommand UploadMediaCommand { get; }
        ICommand SaveMediaMetadataCommand { get; }
        ICommand CancelUploadCommand { get; }
        bool TagMedia { get; set; }
        RecordingSessionMetadata MediaMetadata { get; }
        string RecordingTimeText { get; }
        bool IsConnectedToInternet { get; set; }
        bool ShowMediaPrivacyOptions { get; set; }
        bool IsNotConnectedToInternet { get; set; }
        bool IsMediaUploaded { get; set; }
        bool IsMediaNotUploaded { get; set; }
        bool IsNotProductBusinessSku { get; set; }
        string ProductSkuMessage { get; set; }
        bool IsPrivatePrivacyOption { get; set; }
        /// <summary>
        /// Expiration is a single MediaExpirationType value, with no option list beside it.
        /// </summary>
        MediaExpirationType SelectedMediaExpirationType { get; set; }
        PrivacyOption SelectedPrivacyOption { get; set; }
        ObservableCollection<PrivacyOption> SelectedMediaPrivacyTypeList { get; set; }
        ObservableCollection<OrganizationOption> OrganizationList { get; set; }
        ObservableCollection<LibraryOption> LibraryList { get; set; }
        ObservableCollection<MediaWorkflowOption> MediaWorkflowList { get; set; }
        bool IsMediaWorkflowEnabled { get; set; }
        bool IsLibraryEnabled { get; set; }
        bool IsOrganizationEnabled { get; set; }
        bool ShowMoreOptions { get; set; }
        OrganizationOption SelectedOrganization { get; set; }
        LibraryOption SelectedLibrary { get; set; }
        MediaWorkflowOption SelectedMediaWorkflow { get; set; }
    }
}
