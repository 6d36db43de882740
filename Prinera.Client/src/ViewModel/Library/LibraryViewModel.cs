/*
 * Backs the media library list. A background task parses metadata files into a master list, and
 * the screen shows either that list or a search-filtered copy; item commands lead to delete, edit
 * and share. LibraryItems is the bound list and is the same instance as the master list until the
 * first search replaces it. Command lookups by session id go through LibraryItems. A two-second
 * timer runs only while UpdateUploadProgress is true; it polls UploadManager and applies progress,
 * errors, cancellations and successes to matching items, reloading their metadata from the storage
 * folder. Collection changes are marshalled to the UI dispatcher, while parsing, searching and
 * disk deletion run off the UI thread.
 */
namespace Prinera.Client.ViewModel.Library
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;

    using Prinera.Client.Commands;
    using Prinera.Client.Model.Upload;
    using Prinera.Client.ViewModel.Abstraction;
    using Prinera.Client.ViewModel.Base;
    using Prinera.Client.Views;
    using Prinera.Contracts;
    using Prinera.Contracts.Deployment;
    using Prinera.Contracts.Interfaces;
    using Prinera.Contracts.Interfaces.Info;
    using Prinera.Contracts.Interfaces.MediaUploads;
    using Prinera.Contracts.Metadata;
    using Prinera.Utilities.Localization;

    using Microsoft.Practices.Unity;

    public class LibraryViewModel : ViewModelBase
    {
        // Upload tick time 2 seconds (tick is simple check if any upload progress has changed)
        private readonly System.Timers.Timer _uploadTimer = new System.Timers.Timer(2000);
        /// <summary>
        /// The bound list: either the master list itself or a filtered collection created by a
        /// Search set.
        /// </summary>
        private ObservableCollection<LibraryItemViewModel> _libraryItems;
        /// <summary>
        /// Master list of every parsed recording, kept newest LastModified first by InsertByDate;
        /// the removal paths update it alongside LibraryItems.
        /// </summary>
        private readonly ObservableCollection<LibraryItemViewModel> _completelibraryItems;
        private ICommand _cmdDelete;
        private ICommand _cmdShare;
        private ICommand _cmdEdit;
        private string _search;
        /// <summary>
        /// Token of the latest pending search; each Search set cancels the previous token before
        /// creating a new one.
        /// </summary>
        private CancellationTokenSource _searchToken;
        /// <summary>
        /// Guards the joint swap of _search and _searchToken against setters running at the same
        /// time.
        /// </summary>
        private readonly object _searchSync = new object();
        private bool _updateUploadProgress;
        private bool _canShare;
        /// <summary>
        /// Set while OnUpdateProgress runs, so a tick that arrives during a slow earlier tick
        /// returns at once; System.Timers.Timer can raise Elapsed on several thread-pool threads.
        /// </summary>
        private bool _updateBusy;
        private readonly ILogger _logger;
        private PartnerNames _partner;

        public LibraryViewModel()
        {
            this._logger = AppComposer.Resolve<ILogger>();
            // This partner value from deployment settings drives the upload-success handling and
            // upload text; CanShare, delete confirmation and editing read the extension's partner
            // string instead.
            this._partner = new DeploymentSettings().Partner;
            var extensionInfo = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner;
            // Sharing is allowed when the extension reports no partner or the "Prinera" partner;
            // any other partner hides it.
            this.CanShare = string.IsNullOrEmpty(extensionInfo) || extensionInfo == "Prinera";
            // Elapsed is raised on a thread-pool thread, which is why OnUpdateProgress marshals
            // every item change through the dispatcher.
            this._uploadTimer.Elapsed += (sender, args) => this.OnUpdateProgress();
            this._completelibraryItems = new ObservableCollection<LibraryItemViewModel>();
            // Keeps the timer stopped; polling begins only when UpdateUploadProgress is later set
            // to true.
            this.UpdateUploadProgress = false;
            // Starts unfiltered: LibraryItems and the master list are the same instance until
            // the first search.
            this.LibraryItems = this._completelibraryItems;

            // Create commands
            this.CmdDelete = new DelegateCommand<string>(id => this.ShowDeleteConfirmation(this.LibraryItems.First(x => x.RecordingInfo.SessionID == id)));
            this.CmdEdit = new DelegateCommand<string>(this.OnEditMedia);
            this.CmdShare = new DelegateCommand<string>(this.OnShareMedia);

            // Search for metadata files in folder
            var libraryParser = new LibraryParser();
            // Each found metadata file arrives as UserState and is inserted on the UI thread;
            // Invoke blocks the parser thread until that insert is done.
            libraryParser.GetMetadatafilesProgressChanged += (sender, args) => Application.Current.Dispatcher.Invoke(() => this.SortedInsert(args.UserState as RecordingSessionMetadata));
            // Parsing runs as a long-running task, so the constructor returns with an empty
            // library and items appear one by one through the progress event.
            System.Threading.Tasks.Task.Factory.StartNew(() => libraryParser.ParseFolder(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION")), System.Threading.Tasks.TaskCreationOptions.LongRunning);
        }

        public ICommand CmdDelete
        {
            get { return this._cmdDelete; }
            set
            {
                this._cmdDelete = value;
                this.FirePropertyChangedEvent("CmdDelete");
            }
        }

        public ICommand CmdEdit
        {
            get { return this._cmdEdit; }
            set
            {
                this._cmdEdit = value;
                this.FirePropertyChangedEvent("CmdEdit");
            }
        }

        public ICommand CmdShare
        {
            get { return this._cmdShare; }
            set
            {
                this._cmdShare = value;
                this.FirePropertyChangedEvent("CmdShare");
            }
        }

        public ObservableCollection<LibraryItemViewModel> LibraryItems
        {
            get { return this._libraryItems; }
            set
            {
                this._libraryItems = value;
                this.FirePropertyChangedEvent("LibraryItems");
            }
        }

        public string Search
        {
            get { return this._search; }
            set
            {
                // Replacing the text and the token is done as one step under the lock; the earlier
                // search's token is cancelled so its worker stops at its next check.
                lock (this._searchSync)
                {
                    this._search = value;

                    if (this._searchToken != null)
                    {
                        this._searchToken.Cancel();
                    }

                    this._searchToken = new CancellationTokenSource();
                }
                this.FirePropertyChangedEvent("Search");
                // Text and token are copied into locals so the worker keeps filtering with them
                // even if another set replaces the fields.
                var searchText = this._search;
                var token = this._searchToken.Token;
                ThreadPool.QueueUserWorkItem(a =>
                {
                    // Debounce: the worker waits 500 ms and quits if a newer set cancelled it
                    // meanwhile. Typing "a", "ab", "abc" within that time therefore runs only the
                    // filter for "abc".
                    Thread.Sleep(500);

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    List<LibraryItemViewModel> snapshot = null;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // A fresh collection replaces LibraryItems, ending its sharing with the
                        // master list, and SortedInsert then treats the view as filtered. An empty
                        // text also takes this path; IndexOf with an empty string returns 0, so
                        // every title matches and all items are copied back.
                        this.LibraryItems = new ObservableCollection<LibraryItemViewModel>();
                        snapshot = this._completelibraryItems.ToList();
                    });

                    // Iterates a copy of the master list taken on the UI thread, so changes made
                    // there meanwhile do not affect this enumeration.
                    foreach (var i in snapshot)
                    {
                        if (token.IsCancellationRequested)
                        {
                            // On cancellation mid-loop the partly filled list is cleared; the
                            // clear is queued behind the adds already posted.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => this.LibraryItems.Clear()));
                            return;
                        }

                        // Case-insensitive substring match on the title, e.g. "lec" matches
                        // "Lecture 3".
                        if (i.RecordingInfo.Title.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            var item = i;
                            // BeginInvoke queues each add without blocking; adds follow snapshot
                            // order, so the filtered list keeps the newest-first order.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => this.LibraryItems.Add(item)));
                        }
                    }
                });
            }
        }

        public bool UpdateUploadProgress
        {
            get { return this._updateUploadProgress; }
            set
            {
                this._updateUploadProgress = value;

                // After an exception in OnUpdateProgress the timer is stopped while this flag
                // stays true; setting the flag to true again restarts polling.
                if (this._updateUploadProgress)
                {
                    this._uploadTimer.Start();
                }
                else
                {
                    this._uploadTimer.Stop();
                }

                this.FirePropertyChangedEvent("UpdateUploadProgress");
            }
        }

        public bool CanShare
        {
            get { return this._canShare; }
            set
            {
                this._canShare = value;
                this.FirePropertyChangedEvent("CanShare");
            }
        }

        /// <summary>
        /// Runs on each timer tick. It reads every tracked upload from UploadManager and applies
        /// each entry to the matching item on the UI thread, one blocking Invoke per entry.
        /// </summary>
        private void OnUpdateProgress()
        {
            // Avoid multiple calls
            if (this._updateBusy)
            {
                return;
            }

            this._updateBusy = true;

            try
            {
                UploadProgress[] progress = UploadManager.Instance.GetAllProgress();

                Microsoft.Practices.ObjectBuilder2.EnumerableExtensions.ForEach(progress, x => Application.Current.Dispatcher.Invoke(() =>
                {
                    // Only LibraryItems is searched, so while a filter hides an item its progress
                    // and result are not applied on that tick.
                    LibraryItemViewModel item = this.LibraryItems.FirstOrDefault(lib => lib.RecordingInfo.SessionID == x.Session);
                    if (item != null)
                    {
                        item.UploadPercentage = x.Progress;

                        // On error the item is flagged and reset to not uploaded, and
                        // RecordingInfo is replaced by the copy reloaded from
                        // <storage>/<SessionID>.xml.
                        if (x.Result == UploadResult.Error)
                        {   // Upload failed on wcf - revert back to non uploaded
                            item.UploadError = true;
                            item.UploadStatus = UploadState.NotUploaded;
                            item.RecordingInfo = RecordingSessionMetadata.LoadFromFile<RecordingSessionMetadata>(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), item.RecordingInfo.SessionID + ".xml"));
                        }
                        else if (x.Result == UploadResult.Cancelled)
                        {
                            // Cancelled uploads also reset the percentage to 0, overriding the
                            // progress value set just above.
                            item.UploadStatus = UploadState.NotUploaded;
                            item.UploadPercentage = 0;
                            item.RecordingInfo = RecordingSessionMetadata.LoadFromFile<RecordingSessionMetadata>(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), item.RecordingInfo.SessionID + ".xml"));
                        }
                        else if (x.Result == UploadResult.Success)
                        {
                            if (this._partner == PartnerNames.Prinera)
                            {
                                // If this is a prinera implementation - both partner and uploaded file must be registered
                                item.RecordingInfo = RecordingSessionMetadata.LoadFromFile<RecordingSessionMetadata>(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), item.RecordingInfo.SessionID + ".xml"));
                                item.UploadTextInfo = this.GetUploadTextInfo(item.RecordingInfo);

                                // In this partner mode an upload only counts as complete once both
                                // the server URL and the PRINERA_VIMEO_URL entry are set;
                                // otherwise the item returns to not-uploaded.
                                if (!string.IsNullOrEmpty(item.RecordingInfo.URL) && !string.IsNullOrEmpty(item.RecordingInfo.ExtensionData.GetValue<string>("PRINERA_VIMEO_URL")))
                                {
                                    item.UploadStatus = UploadState.Uploaded;
                                    // With DELETE_UPLOADED on, a completed item is marked
                                    // uploaded, then dropped from both lists and its resources are
                                    // deleted.
                                    if (AppSettings.Instance.GetValue<bool>("DELETE_UPLOADED"))
                                    {
                                        this.LibraryItems.Remove(item);
                                        this._completelibraryItems.Remove(item);
                                        item.RecordingInfo.DeleteResources();
                                    }
                                }
                                else
                                {
                                    item.UploadStatus = UploadState.NotUploaded;
                                }
                            }
                            else
                            {
                                // Outside Prinera partner mode a success result alone counts as
                                // uploaded.
                                if (AppSettings.Instance.GetValue<bool>("DELETE_UPLOADED"))
                                {
                                    item.UploadStatus = UploadState.Uploaded;
                                    this.LibraryItems.Remove(item);
                                    this._completelibraryItems.Remove(item);
                                    item.RecordingInfo.DeleteResources();
                                }
                                else
                                {
                                    item.UploadStatus = UploadState.Uploaded;
                                    // Metadata is reloaded only when the item is kept, so it
                                    // reflects what the upload wrote to disk.
                                    item.RecordingInfo = RecordingSessionMetadata.LoadFromFile<RecordingSessionMetadata>(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), item.RecordingInfo.SessionID + ".xml"));
                                }
                            }

                            // Only the Success branch calls RemoveSuccessful; the Error and
                            // Cancelled branches leave their UploadManager entries as they are.
                            UploadManager.Instance.RemoveSuccessful(x.Session);
                        }
                    }
                }));
            }
            catch (Exception e)
            {
                // Any exception stops polling, including one thrown inside a dispatcher callback,
                // because Dispatcher.Invoke rethrows it to this thread.
                this._uploadTimer.Stop(); // Avoid spamming 
                this._logger.LogError("Library View Model: Exception while updating progress", e);
            }
            finally
            {
                // Cleared in finally so a failed tick does not block later ticks once the timer is
                // restarted.
                this._updateBusy = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread for each parsed metadata file. The new item always goes into the
        /// master list, and also into the shown list when a search has replaced LibraryItems and
        /// the title matches the current text. A null search text counts as empty and matches every
        /// title.
        /// </summary>
        private void SortedInsert(RecordingSessionMetadata data)
        {
            var newItem = new LibraryItemViewModel { RecordingInfo = data, UploadPercentage = 0, UploadStatus = data.UploadStatus, UploadTextInfo = this.GetUploadTextInfo(data) };
            InsertByDate(this._completelibraryItems, newItem);

            // The reference check prevents a second insert into the same collection while the view
            // is unfiltered.
            if (!ReferenceEquals(this._libraryItems, this._completelibraryItems) && data.Title.IndexOf(this._search ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                InsertByDate(this._libraryItems, newItem);
            }
        }

        /// <summary>
        /// Keeps a list newest first with a linear scan: the item goes before the first entry with
        /// an older LastModified, after entries with equal or newer times, or at the end. For times
        /// [10, 8, 5] and a new 8, indexes 0 and 1 are not older, index 2 is, giving [10, 8, 8, 5].
        /// </summary>
        private static void InsertByDate(ObservableCollection<LibraryItemViewModel> items, LibraryItemViewModel item)
        {
            for (int index = 0; index < items.Count; index++)
            {
                if (items[index].RecordingInfo.LastModified < item.RecordingInfo.LastModified)
                {
                    items.Insert(index, item);
                    return;
                }
            }

            items.Add(item);
        }

        /// <summary>
        /// In Prinera partner mode the text names the missing upload target, e.g. "Upload to
        /// Vimeo" when only the server URL exists. With both present, or in any other mode, it
        /// falls back to the localized upload-now text.
        /// </summary>
        private string GetUploadTextInfo(RecordingSessionMetadata data)
        {
            // If this is a prinera lecture catching - create a string with appropriate info
            if (this._partner == PartnerNames.Prinera)
            {
                // hasPrinera means the server URL is set; hasVimeo means the PRINERA_VIMEO_URL
                // extension entry is set.
                bool hasVimeo = !string.IsNullOrEmpty(data.ExtensionData.GetValue<string>("PRINERA_VIMEO_URL")), hasPrinera = !string.IsNullOrEmpty(data.URL);

                if (!hasPrinera && !hasVimeo)
                {
                    return LocalizationManager.GetValue<string>("S_DefaultThemeNotUploadedUploadNowText");
                }

                if (!hasPrinera)
                {
                    return "Upload to Prinera";
                }

                if (!hasVimeo)
                {
                    return "Upload to Vimeo";
                }
            }

            return LocalizationManager.GetValue<string>("S_DefaultThemeNotUploadedUploadNowText");
        }

        /// <summary>
        /// Builds a modal confirmation and routes the chosen action id to RemoveMedia. The dialog
        /// shape depends on the extension partner string and on whether the recording has a server
        /// URL.
        /// </summary>
        private void ShowDeleteConfirmation(LibraryItemViewModel metadata)
        {
            string partner = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner;
            // Confirmation if local delete or local and remote delete
            bool NeedsDeleteOptions = partner == "Prinera" && !string.IsNullOrEmpty(metadata.RecordingInfo.URL);

            if (!NeedsDeleteOptions)
            {
                // If its either not prinera or has not assosiated any storage location show normal dialog
                var notification = new UserInteractionEventArg(2);

                // Remove media {0} from Prinera?
                var message = partner == "Prinera" ? LocalizationManager.GetValue("F_RemoveMediaWarning") : LocalizationManager.GetValue("F_RemoveMediaWarningFromDisk");
                var productName = LocalizationManager.GetValue("S_ProductName");
                // {0} receives the title and {1} the product name; string.Format ignores the extra
                // argument for a message without {1}.
                notification.Message = string.Format(message, metadata.RecordingInfo.Title, productName);

                for (int i = 0; i < notification.Actions.Length; i++)
                {
                    notification.Actions[i] = new UserInteractionAction() { Id = i };
                }

                notification.Actions[0].ActionText = LocalizationManager.GetValue("S_Delete");
                notification.Actions[1].ActionText = LocalizationManager.GetValue("S_Cancel");
                notification.UserInteractionType = UserInteractionEventArg.InteractionType.ModalControl;

                notification.ActionDoneCallback = actionId =>
                {
                    // Only Delete (id 0) acts, and only on the local copy; Cancel or any other id
                    // does nothing.
                    if (actionId == 0)
                    {
                        this.RemoveMedia(metadata, true, false);
                    }
                };

                MainViewModel.Current.ShowModalNotification(notification);
            }
            else
            {
                // Means this can be deleted from both server and client
                var notification = new UserInteractionEventArg(4);

                // Remove media {0} from Prinera?
                var message = LocalizationManager.GetValue("F_RemoveMediaWarningFromServer");
                notification.Message = string.Format(message, metadata.RecordingInfo.Title);

                for (int i = 0; i < notification.Actions.Length; i++)
                {
                    notification.Actions[i] = new UserInteractionAction() { Id = i };
                }

                notification.Actions[0].ActionText = LocalizationManager.GetValue("S_DeleteLocalCopy");
                notification.Actions[1].ActionText = LocalizationManager.GetValue("S_DeleteServerCopy");
                notification.Actions[2].ActionText = LocalizationManager.GetValue("S_DeleteLocalServerCopy");
                notification.Actions[3].ActionText = LocalizationManager.GetValue("S_Cancel");
                notification.UserInteractionType = UserInteractionEventArg.InteractionType.UploadedMediaDeleteOptions;

                notification.ActionDoneCallback = actionId =>
                {
                    // Id 0 deletes locally, 1 on the server, 2 both; id 3 (Cancel) matches no case
                    // and does nothing.
                    switch (actionId)
                    {
                        case 0:
                            this.RemoveMedia(metadata, true, false);
                            break;
                        case 1:
                            this.RemoveMedia(metadata, false, true);
                            break;
                        case 2:
                            this.RemoveMedia(metadata, true, true);
                            break;
                    }
                };

                MainViewModel.Current.ShowModalNotification(notification);
            }
        }

        /// <summary>
        /// Deletes a recording on the server, locally, or both. The server step runs first, and a
        /// server failure ends the method before any local removal.
        /// </summary>
        private void RemoveMedia(LibraryItemViewModel metadata, bool removeFromClient, bool removeFromServer)
        {
            // If the server url exist - server delete must be performed
            if (!string.IsNullOrEmpty(metadata.RecordingInfo.URL) & removeFromServer)
            {
                int result = AppComposer.Resolve<IUpdateMetadata>().ServerDelete(metadata.RecordingInfo);

                // A non-zero result is treated as failure: an error notification with the title is
                // shown and the method returns, so option 2 also keeps the local copy.
                if (result != 0)
                {   // If any error occured while deleting the file do not remove from list - send error message and abort
                    string titleString = LocalizationManager.GetValue("S_ErrorRemovingMediaFromServerTitle");
                    string messageString = LocalizationManager.GetValue("S_ServerErrorRemovingMediaMessage");
                    MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, string.Format(titleString, metadata.RecordingInfo.Title), messageString, 0, null);
                    return;
                }
                else if (!removeFromClient)
                {   // If removed from server and not client reset metadafile and status
                    // Clear upload state
                    metadata.UploadStatus = UploadState.NotUploaded;
                    foreach (RecordingSessionMedia media in metadata.RecordingInfo.Recordings)
                    {
                        media.UploadState = UploadState.NotUploaded;
                    }

                    // Save metadata
                    MainViewModel.Current.MediaControllerInstance.SaveMediaMetadata(metadata.RecordingInfo);
                }
            }

            if (removeFromClient)
            {
                // Remove item from the list
                this._completelibraryItems.Remove(metadata);
                // Check if it exist in collection
                if (this.LibraryItems.Contains(metadata))
                {
                    this.LibraryItems.Remove(metadata);
                }

                // Remove from disk
                System.Threading.Tasks.Task.Factory.StartNew(
                    () =>
                    {
                        // Give a moment for GC and application to let go of resources
                        // If thease files are still in use - they wont be deleted below
                        Thread.Sleep(10);

                        // Run GC in a sepparate task - this should not disturb the UI
                        GC.Collect();

                        // Remove files here - will take some time
                        try
                        {
                            // Deletes the <storage>/<SessionID> folder recursively; each delete
                            // has its own empty catch, so a failure here does not stop the .xml
                            // delete.
                            Directory.Delete(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), metadata.RecordingInfo.SessionID), true);
                        }
                        catch
                        {
                        }

                        try
                        {
                            File.Delete(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), metadata.RecordingInfo.SessionID + ".xml"));
                        }
                        catch
                        {
                        }
                    });
            }
        }

        /// <summary>
        /// Chooses the edit view from the item's upload state. Not-uploaded items, and uploaded
        /// items for other partners, open the metadata/upload options view. Uploaded items for
        /// partners "Ixnelix" or "Zenralia" start an edit flow. Items still uploading open the
        /// progress view.
        /// </summary>
        private void OnEditMedia(string id)
        {
            RecordingSessionMetadata userParam = this.LibraryItems.First(x => x.RecordingInfo.SessionID == id).RecordingInfo;
            string partner = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner;
            bool multiFlow = partner == "Ixnelix" || partner == "Zenralia"; 

            switch (userParam.UploadStatus)
            {
                case UploadState.NotUploaded:
                    // If the media is not uploaded, only show the outro to the user.
                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaMetadataUploadOptions, new ParameterOverrides
                    {
                        {LocalizationManager.GetValue("S_LibraryTabViewModelClientMediaMetadataText"), userParam}
                    });
                    break;
                case UploadState.Uploaded:
                    // If the media has been uploaded - if this is the ixnelix edit flow enter the flow
                    // otherwise display single edit frame
                    if (multiFlow)
                    {
                        // The main window is hidden before the flow is activated and is not shown
                        // again in this method.
                        Application.Current.MainWindow.Visibility = Visibility.Hidden;

                        var flow = Prinera.Client.Flows.EditFlowItem.CreateFlow(userParam);
                        flow.Activate();
                    }
                    else
                    {
                        MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaMetadataUploadOptions, new ParameterOverrides
                        {
                            {LocalizationManager.GetValue("S_LibraryTabViewModelClientMediaMetadataText"), userParam}
                        });
                    }
                    break;
                case UploadState.Uploading:
                    // If the media is currently being uploaded, display the upload progress overlay.
                    string s = LocalizationManager.GetValue("S_LibraryTabViewModelClientMediaMetadataText");
                    ParameterOverrides overrides = new ParameterOverrides
                    {
                         {s, userParam}
                    };

                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaUploadProgressView, overrides);
                    break;
                default:
                    // Any upload state other than NotUploaded, Uploaded and Uploading is not supported here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Opens the sharing view when the item has a server URL or a PRINERA_VIMEO_URL entry.
        /// Otherwise it opens the metadata view with a warning to upload first.
        /// </summary>
        private void OnShareMedia(string id)
        {

            RecordingSessionMetadata metadata = this.LibraryItems.First(x => x.RecordingInfo.SessionID == id).RecordingInfo;

            // Set before the uploading check, so the flag stays true even when that check returns
            // early.
            MainViewModel.Current.IsLibraryMediaPreview = true;

            var s = LocalizationManager.GetValue("S_LibraryTabViewModelClientMediaMetadataText");
            ParameterOverrides sharingOverrides = new ParameterOverrides 
            {
                 {s, metadata}
            };

            // An item still uploading is logged and ignored, with no navigation and no message to
            // the user.
            if (metadata.UploadStatus == UploadState.Uploading)
            {
                this._logger.Log("User tried to share a media that is still being uploaded. This action shouldn't have been allowed");
                return;
            }

            // Sharing needs the server URL or the PRINERA_VIMEO_URL entry; with neither, the user
            // is sent to the metadata view and asked to upload first.
            if (string.IsNullOrEmpty(metadata.URL) && string.IsNullOrEmpty(metadata.ExtensionData.GetValue<string>("PRINERA_VIMEO_URL")))
            {
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaMetadataUploadOptions, sharingOverrides);

                string messageTitle = LocalizationManager.GetValue("S_MediaHasToBeUploadedBeforeItCanBeSharedTitle");
                string messageText = LocalizationManager.GetValue("S_MediaHasToBeUploadedBeforeItCanBeShared");

                MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Warning, messageTitle, messageText, 0, null);
            }
            else
            {
                MainViewModel.Current.NavigateToView((int)ViewNavigationId.MediaSharingView, sharingOverrides);
            }
        }
    }
}
