/*
 * Runs an interactive edit session over one recorded session. It snapshots the incoming metadata,
 * stages a working copy of the media, and lets the user trim, chop, or add a title or credits
 * slide, then either discards the work or saves it over the original or as a new session. The
 * constructor wires the child view models and commands, then calls InitMedia to load thumbnails
 * and playback for the staged copy. Each apply runs from ApplyChanges into the VideoEditor, whose
 * progress callback ends in ReInitMedia. Two metadata objects are shared throughout:
 * _originalMetadata is what gets saved or returned, while _metadata describes the staged working
 * files.
 */
using Prinera.Client.Commands;
using Prinera.Client.Model.Presentation;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Contracts.Metadata;
using Prinera.Utilities.Localization;
using Prinera.Utilities.PInvoke;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Prinera.Client.ViewModel.Edit
{
    /// <summary>
    /// Most handlers here marshal work onto Application.Current.Dispatcher, and the constructor
    /// reads media files, stages media and creates WPF objects such as FontFamily synchronously.
    /// Every exit path (ExitWithoutSave, OverwriteSave, CreateNewSave) assigns EditedMetadata
    /// before EditCancelled or EditComplete is raised, so subscribers can read the result inside
    /// their handler.
    /// </summary>
    public class EditSessionViewModel : ViewModelBase
    {

        #region Events

        /// <summary>
        /// raised when the edit operation is completed
        /// </summary>
        public event EventHandler EditComplete;

        /// <summary>
        /// raised when the edit operation is cancelled
        /// </summary>
        public event EventHandler EditCancelled;

        /// <summary>
        /// raised when the viewmodel has something to notify the users
        /// </summary>
        public event EventHandler<UserInteractionEventArg> Notify;

        #endregion          

        #region PrivateFields

        /// <summary>
        /// slide collection
        /// </summary>
        private readonly SlideCollection _slideCollection = new SlideCollection();

        /// <summary>
        /// Minimum media height constraint
        /// </summary>
        private const double MinMediaHeight = 360;

        /// <summary>
        /// Minimum media width constraint
        /// </summary>
        private const double MinMediaWidth = 630;

        /// <summary>
        /// Original metadata (does not change)
        /// </summary>
        private readonly RecordingSessionMetadata _originalMetadata;

        /// <summary>
        /// Actual -- but temporary edit metadata
        /// </summary>
        private RecordingSessionMetadata _metadata;

        /// <summary>
        /// Mode indicating what operation is being performed
        /// </summary>
        private EditMode _mode;

        /// <summary>
        /// VM responsible for media playback during edit
        /// </summary>
        private MediaPlaybackViewModel _mediaPlayback;

        /// <summary>
        /// VM responsible for managing the selection range
        /// </summary>
        private TrimChopSelectionViewModel _selection;

        /// <summary>
        /// Main logger
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// VM for thumbnails
        /// </summary>
        private ThumbnailsViewModel _thumbs;

        /// <summary>
        /// true if the edit operation has any pending changes
        /// to be saved
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// VM for instructions
        /// </summary>
        private EditIntrodutionViewModel _instructions;

        /// <summary>
        /// VM for notification
        /// </summary>
        private NotificationViewModel _notification;

        /// <summary>
        /// VM to display processing 
        /// </summary>
        private ProcessingViewModel _processing;

        /// <summary>
        /// true to display the cancel confirmation
        /// </summary>
        private bool _displayCancelConfirmation;

        /// <summary>
        /// top level media type
        /// </summary>
        private MediaType _primaryMediaType;

        /// <summary>
        /// Book keeping of number of times a edit operation was performed
        /// </summary>
        private Dictionary<EditMode, int> _opeartionCounts = new Dictionary<EditMode, int>();

        /// <summary>
        /// Command to signal a close operation
        /// </summary>
        private ICommand _cmdClose;

        /// <summary>
        /// Command to signal a play operation
        /// </summary>
        private ICommand _cmdPlay;

        /// <summary>
        /// Command to signal a pause operation
        /// </summary>
        private ICommand _cmdPause;

        /// <summary>
        /// Command to signal a apply operation
        /// </summary>
        private ICommand _cmdApply;

        /// <summary>
        /// Command to signal a done operation
        /// </summary>
        private ICommand _cmdDone;

        /// <summary>
        /// Command to signal a cancel operation
        /// </summary>
        private ICommand _cmdCancel;

        /// <summary>
        /// Command to signal the cancel confirmation operation
        /// </summary>
        private ICommand _cmdConfirmCancel;

        /// <summary>
        /// viewmodel for 'Trim' operation
        /// </summary>
        private EditOperationViewModel _trim;

        /// <summary>
        /// viewmodel for 'Chop' operation
        /// </summary>
        private EditOperationViewModel _chop;

        /// <summary>
        /// viewmodel for 'AddTitles' operation
        /// </summary>
        private EditOperationViewModel _addTitles;

        /// <summary>
        /// viewmodel for 'AddCredits' operation
        /// </summary>
        private EditOperationViewModel _addCredits;

        /// <summary>
        /// engine to perform the media editing operations
        /// </summary>
        private readonly VideoEditor _mediaEditor;

        /// <summary>
        /// vm for slide info
        /// </summary>
        private SlideInfoViewModel _slideInfo;

        /// <summary>
        /// command to change theme for slide
        /// </summary>
        private ICommand _nextTheme;

        /// <summary>
        /// command to change theme for slide
        /// </summary>
        private ICommand _previousTheme;

        /// <summary>
        /// if the branding is disabled
        /// </summary>
        private bool _disableBranding;

        /// <summary>
        /// true if the disable branding operation is allowed
        /// </summary>
        private bool _canDisableBranding;

        /// <summary>
        /// true to enable the branding feature
        /// </summary>
        private bool _enableBrandingFeature;

        /// <summary>
        /// holder for slide visual to apply operations
        /// </summary>
        private UIElement _slideVisual;

        /// <summary>
        /// true to exit the operation after performing an apply operation
        /// </summary>
        private bool _exitAfterApply;

        /// <summary>
        /// true to reset the play head after making modifications upon a playback operation
        /// </summary>
        private bool _resetPlayHead;

        /// <summary>
        /// State machine for power point
        /// </summary>
        private PresentationStateMachine _stateMachine;

        #endregion
        #region Contructor

        /// <summary>
        /// Contructor
        /// </summary>
        public EditSessionViewModel(RecordingSessionMetadata metadata)
        {
            // get the main logger
            _logger = AppComposer.Resolve<ILogger>();

            // setup
            _opeartionCounts[EditMode.Trim] = 0;
            // Trim, Chop, AddTitles, AddCredits and Playback each get a zero counter up front.
            // ApplyChanges increments _opeartionCounts[this.Mode] through the indexer getter,
            // which throws KeyNotFoundException for a key that was never added.
            // LogInstrumentationData also reads four of these keys directly.
            _opeartionCounts[EditMode.Chop] = 0;
            _opeartionCounts[EditMode.AddTitles] = 0;
            _opeartionCounts[EditMode.AddCredits] = 0;
            // Playback needs a key too. CmdApply calls ApplyChanges without checking the mode, so
            // applying while in Playback increments this counter and then leaves the switch
            // without taking any case.
            _opeartionCounts[EditMode.Playback] = 0;

            // setup the branding options
            this.CanDisableBranding = AppSettings.Instance.GetValue<bool>("APP_CAN_DISBALE_EDIT_BRANDING");
            // The string comparison is ordinal and case-sensitive, so the branding feature is on
            // only for an exact match of the reported partner value. The same test, combined with
            // a setting, decides below whether the instructions dialog opens at start.
            this.EnableBrandingFeature = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner == "Prinera";

            // log
            _logger.Log("Edit: EditSessionVm is being created for session " + metadata.SessionID);

            // take a snapshot
            _originalMetadata = metadata.CreateCopy();

            // identify the type of the primary media..
            this.PrimaryMediaType = _originalMetadata.GetPrimaryMediaInfo().MediaType;

            // bugfix FTR-68542
            _originalMetadata.Duration = GetPrimaryMediaDuration(_originalMetadata);

            // get the duration... 
            for (int i = 0; i < _originalMetadata.Recordings.Length; i++)
            {
                // bugfix FTR-68633
                string file = _originalMetadata.Recordings[i].GetFullFilePath();
                // Each recording's duration and pixel size are measured from the file itself, and
                // the stored natural width and height are overwritten. GetPrimaryMediaDuration,
                // called just above, depends on PrimaryMediaType, which is why that property is
                // assigned first. The session duration ends as the longest of the primary duration
                // and every recording's duration: for example, a primary of 60.0 s beside a second
                // recording of 62.5 s gives 62.5.
                var duration = MediaInfo.GetDuration(file);

                // bugfix FTR-69458
                var size = MediaInfo.GetMediaDimension(file);

                // The cast truncates toward zero, so 1279.6 becomes 1279. These sizes later gate
                // title and credit support (at least 630 by 360) and set the pixel size of the
                // rendered slide bitmap.
                _originalMetadata.Recordings[i].MediaNaturalWidth = (int)size.Width;
                _originalMetadata.Recordings[i].MediaNaturalHeight = (int)size.Height;

                // The duration can only rise in this loop; a recording shorter than the current
                // value leaves it unchanged.
                if (duration > _originalMetadata.Duration)
                {
                    _originalMetadata.Duration = duration;
                }
            }

            // create the media editor
            _mediaEditor = new VideoEditor();
            // wire progress changed event
            _mediaEditor.ProgressChanged += OnEditOperationCompleted;

            // create the selection view model
            this.Selection = new TrimChopSelectionViewModel();
            // Moving either edge of the selection seeks playback to that edge, so the user sees
            // the boundary frame. It also sets _resetPlayHead, so the next CmdPlay in Trim or Chop
            // rewinds first. The handler dereferences MediaPlayback, which is only assigned
            // further down, so Start and End must not change before that assignment.
            this.Selection.PropertyChanged += (sender, args) =>
            {
                // Property names are matched as literal strings and must match what
                // TrimChopSelectionViewModel passes when it raises PropertyChanged.
                if (args.PropertyName == "Start")
                {
                    _resetPlayHead = true;
                    // Seeking here does not start playback; the flag set above decides where
                    // CmdPlay starts later.
                    this.MediaPlayback.Seek(this.Selection.Start);
                }

                if (args.PropertyName == "End")
                {
                    _resetPlayHead = true;
                    // After an End move, CmdPlay restarts at Selection.Start in Trim and at 0 in
                    // Chop, not at this end point.
                    this.MediaPlayback.Seek(this.Selection.End);
                }
            };

            // create the editing instructions
            this.Instructions = new EditIntrodutionViewModel()
            {
                //bugfix PLAT-911
                FaqURL = LocalizationManager.GetValue("S_EditMediaFaqVideosUri"),
                ShowDialog = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner == "Prinera"
                                && AppSettings.Instance.GetValue<bool>("SHOW_EDIT_INTRO"),
                NeverShow = !AppSettings.Instance.GetValue<bool>("SHOW_EDIT_INTRO"),
                CmdOk = new DelegateCommand(() =>
                {
                    // hide the dialog
                    this.Instructions.ShowDialog = false;

                    // update settings
                    AppSettings.Instance["SHOW_EDIT_INTRO"] = !this.Instructions.NeverShow;
                    // The setting is stored inverted: ticking NeverShow writes false, so the next
                    // session opens with ShowDialog false and NeverShow ticked. Save persists the
                    // change immediately rather than on exit.
                    AppSettings.Instance.Save();

                    // play the media
                    this.MediaPlayback.Seek(0);
                    // Playback from the beginning is delayed until the dialog is dismissed,
                    // because the MediaLoaded handler below skips auto-play while ShowDialog is
                    // true.
                    this.MediaPlayback.Play();
                })
            };

            // create the notificaton vm
            this.Notification = new NotificationViewModel()
            {
                IsNotificationShown = false,
                CmdClose = new DelegateCommand(() =>
                {
                    // Closing only hides the banner. Message and IsError keep their values, and
                    // every path that shows the banner again assigns a new message first.
                    this.Notification.IsNotificationShown = false;
                })
            };

            // create the processing vm
            this.Processing = new ProcessingViewModel()
            {
                IsProcessing = false,
            };

            // create the commands
            InitializeCommands();

            // initialize media
            this.MediaPlayback = new MediaPlaybackViewModel();

            // when media is loaded...
            this.MediaPlayback.MediaLoaded += (sender, args) =>
            {
                // processing done...
                this.Processing.IsProcessing = false;

                // bugfix FTR-67314
                if (!this.Instructions.ShowDialog)
                {
                    // Seek and Play are queued on the dispatcher instead of running inside the
                    // MediaLoaded callback, so they execute after the load notification has
                    // returned.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.MediaPlayback.Seek(0);
                        this.MediaPlayback.Play();
                    }));
                }
            };

            //bugfix BB-748
            this.MediaPlayback.PropertyChanged += (sender, args) =>
            {
                // Any start of playback, including one from the player controls rather than
                // CmdPlay, dismisses the instructions. The IsPlaying test ignores the change to
                // paused.
                if (args.PropertyName == "IsPlaying" && this.Instructions.ShowDialog && this.MediaPlayback.IsPlaying)
                {
                    this.Instructions.ShowDialog = false;
                }
            };

            // initialize slide
            this.SlideInfo = new SlideInfoViewModel()
            {
                TextArea = new Rect(10, 10, 90, 30),
                FontInfo = new FontViewModel()
                {
                    Color = Colors.Black,
                    Family = new FontFamily("Arial"),
                    Size = 18,
                    Weight = FontWeights.Bold,
                    Style = FontStyles.Normal,
                }
            };

            // update
            FirePropertyChangedEvent("ThemeUpdated");

            // init media
            InitMedia();
        }

        #endregion
        #region PublicProperties

        /// <summary>
        /// Mode indicating what operation is being performed
        /// </summary>
        public EditMode Mode
        {
            get { return _mode; }
            set
            {
                // The setter raises PropertyChanged even when the value is unchanged. Within this
                // class, Mode is assigned only in ChangeMode, which also handles pausing, seeking
                // and slide downloads around the assignment.
                _mode = value;
                FirePropertyChangedEvent("Mode");
            }
        }

        /// <summary>
        /// VM responsible for media playback during edit
        /// </summary>
        public MediaPlaybackViewModel MediaPlayback
        {
            get { return _mediaPlayback; }
            set
            {
                _mediaPlayback = value;
                FirePropertyChangedEvent("MediaPlayback");
            }
        }

        /// <summary>
        /// VM responsible for managing the selection range
        /// </summary>
        public TrimChopSelectionViewModel Selection
        {
            get { return _selection; }
            set
            {
                _selection = value;
                FirePropertyChangedEvent("Selection");
            }
        }

        /// <summary>
        /// VM for thumbnails
        /// </summary>
        public ThumbnailsViewModel Thumbs
        {
            get { return _thumbs; }
            set
            {
                _thumbs = value;
                FirePropertyChangedEvent("Thumbs");
            }
        }

        /// <summary>
        /// true if the edit operation has any pending changes
        /// to be saved
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // IsDirty decides how exits behave. CmdClose and CmdCancel ask for confirmation
                // when it is true. CmdDone in Playback saves when it is true. SaveAndExit offers
                // overwrite, new copy or cancel when it is true. OverwriteSave copies edited files
                // back only when it is true.
                _isDirty = value;
                FirePropertyChangedEvent("IsDirty");
            }
        }

        /// <summary>
        /// VM for instructions
        /// </summary>
        public EditIntrodutionViewModel Instructions
        {
            get { return _instructions; }
            set
            {
                _instructions = value;
                FirePropertyChangedEvent("Instructions");
            }
        }

        /// <summary>
        /// VM for notification
        /// </summary>
        public NotificationViewModel Notification
        {
            get { return _notification; }
            set
            {
                _notification = value;
                FirePropertyChangedEvent("Notification");
            }
        }

        /// <summary>
        /// VM to display processing 
        /// </summary>
        public ProcessingViewModel Processing
        {
            get { return _processing; }
            set
            {
                _processing = value;
                FirePropertyChangedEvent("Processing");
            }
        }

        /// <summary>
        /// true to display the cancel confirmation
        /// </summary>
        public bool DisplayCancelConfirmation
        {
            get { return _displayCancelConfirmation; }
            set
            {
                _displayCancelConfirmation = value;
                FirePropertyChangedEvent("DisplayCancelConfirmation");
            }
        }

        /// <summary>
        /// top level media type
        /// </summary>
        public MediaType PrimaryMediaType
        {
            get { return _primaryMediaType; }
            set
            {
                // A value of Presentation means recording 0 is the presentation and the videos
                // start at index 1. Corruption checks, duration lookup, file indexing after an
                // edit and the trim and chop paths all branch on this.
                _primaryMediaType = value;
                FirePropertyChangedEvent("PrimaryMediaType");
            }
        }

        /// <summary>
        /// edited metadata
        /// </summary>
        public RecordingSessionMetadata EditedMetadata { get; private set; }

        /// <summary>
        /// Command to signal a close operation
        /// </summary>
        public ICommand CmdClose
        {
            get { return _cmdClose; }
            set
            {
                _cmdClose = value;
                FirePropertyChangedEvent("CmdClose");
            }
        }

        /// <summary>
        /// Command to signal a play operation
        /// </summary>
        public ICommand CmdPlay
        {
            get { return _cmdPlay; }
            set
            {
                _cmdPlay = value;
                FirePropertyChangedEvent("CmdPlay");
            }
        }

        /// <summary>
        /// Command to signal a pause operation
        /// </summary>
        public ICommand CmdPause
        {
            get { return _cmdPause; }
            set
            {
                _cmdPause = value;
                FirePropertyChangedEvent("CmdPause");
            }
        }

        /// <summary>
        /// Command to signal a apply operation
        /// </summary>
        public ICommand CmdApply
        {
            get { return _cmdApply; }
            set
            {
                _cmdApply = value;
                FirePropertyChangedEvent("CmdApply");
            }
        }

        /// <summary>
        /// Command to signal a done operation
        /// </summary>
        public ICommand CmdDone
        {
            get { return _cmdDone; }
            set
            {
                _cmdDone = value;
                FirePropertyChangedEvent("CmdDone");
            }
        }

        /// <summary>
        /// Command to signal a cancel operation
        /// </summary>
        public ICommand CmdCancel
        {
            get { return _cmdCancel; }
            set
            {
                _cmdCancel = value;
                FirePropertyChangedEvent("CmdCancel");
            }
        }

        /// <summary>
        /// Command to signal the cancel confirmation operation
        /// </summary>
        public ICommand CmdConfirmCancel
        {
            get { return _cmdConfirmCancel; }
            set
            {
                // The command is replaced on every call to ShowCancelConfirmaton. The change
                // notification lets the bound confirmation controls pick up the new instance.
                _cmdConfirmCancel = value;
                FirePropertyChangedEvent("CmdConfirmCancel");
            }
        }

        /// <summary>
        /// viewmodel for 'Trim' operation
        /// </summary>
        public EditOperationViewModel Trim
        {
            get { return _trim; }
            set
            {
                _trim = value;
                FirePropertyChangedEvent("Trim");
            }
        }

        /// <summary>
        /// viewmodel for 'Chop' operation
        /// </summary>
        public EditOperationViewModel Chop
        {
            get { return _chop; }
            set
            {
                _chop = value;
                FirePropertyChangedEvent("Chop");
            }
        }

        /// <summary>
        /// viewmodel for 'AddTitles' operation
        /// </summary>
        public EditOperationViewModel AddTitles
        {
            get { return _addTitles; }
            set
            {
                _addTitles = value;
                FirePropertyChangedEvent("AddTitles");
            }
        }

        /// <summary>
        /// viewmodel for 'AddCredits' operation
        /// </summary>
        public EditOperationViewModel AddCredits
        {
            get { return _addCredits; }
            set
            {
                _addCredits = value;
                FirePropertyChangedEvent("AddCredits");
            }
        }

        /// <summary>
        /// vm for slide info
        /// </summary>
        public SlideInfoViewModel SlideInfo
        {
            get { return _slideInfo; }
            set
            {
                _slideInfo = value;
                FirePropertyChangedEvent("SlideInfo");
            }
        }

        /// <summary>
        /// command to change theme for slide
        /// </summary>
        public ICommand CmdNextTheme
        {
            get { return _nextTheme; }
            set
            {
                _nextTheme = value;
                FirePropertyChangedEvent("CmdNextTheme");
            }
        }

        /// <summary>
        /// command to change theme for slide
        /// </summary>
        public ICommand CmdPreviousTheme
        {
            get { return _previousTheme; }
            set
            {
                _previousTheme = value;
                FirePropertyChangedEvent("CmdPreviousTheme");
            }
        }

        /// <summary>
        /// if the branding is disabled
        /// </summary>
        public bool DisableBranding
        {
            get { return _disableBranding; }
            set
            {
                _disableBranding = value;
                FirePropertyChangedEvent("DisableBranding");
            }
        }

        /// <summary>
        /// true if the disable branding operation is allowed
        /// </summary>
        public bool CanDisableBranding
        {
            get { return _canDisableBranding; }
            set
            {
                _canDisableBranding = value;
                FirePropertyChangedEvent("CanDisableBranding");
            } 
        }

        /// <summary>
        /// true to enable the branding feature
        /// </summary>
        public bool EnableBrandingFeature
        {
            get { return _enableBrandingFeature; }
            set
            {
                _enableBrandingFeature = value;
                FirePropertyChangedEvent("EnableBrandingFeature");
            }
        }

        #endregion
        #region PublicMethods       

        /// <summary>
        /// initialize commands
        /// </summary>
        private void InitializeCommands()
        {
            // play..
            this.CmdPlay = new DelegateCommand(() =>
            {
                // bugfix FTR-81128
                if (this.Mode == EditMode.AddCredits || this.Mode == EditMode.AddTitles)
                {
                    // In title or credit mode, play first returns to Playback.
                    // ChangeMode(Playback) only sets Mode and logs; it does not seek or pause, so
                    // playback continues from the current position.
                    this.ChangeMode(EditMode.Playback);
                }
                else if (this.Mode == EditMode.Chop || this.Mode == EditMode.Trim)
                {
                    // _resetPlayHead is set only when a selection edge moves. Trim restarts at
                    // Selection.Start and Chop restarts at 0. The flag is then cleared, so later
                    // plays resume from wherever playback was paused.
                    if (_resetPlayHead)
                    {
                        this.MediaPlayback.Seek(this.Mode == EditMode.Trim ? this.Selection.Start : 0);
                        _resetPlayHead = false;
                    }
                }
               
                // play
                this.MediaPlayback.Play();

                //bugfix BB-748
                if (this.Instructions.ShowDialog)
                {
                    this.Instructions.ShowDialog = false;
                }
            });

            // pause
            this.CmdPause = new DelegateCommand(() =>
            {
                // pause
                this.MediaPlayback.Pause();
                
                //bugfix BB-748
                if (this.Instructions.ShowDialog)
                {
                    this.Instructions.ShowDialog = false;
                }
            });

            // With pending changes this opens the confirmation, whose confirm path calls
            // ExitWithoutSave. Without pending changes the command only pauses and hides the
            // instructions; unlike CmdCancel, it does not call ExitWithoutSave.
            this.CmdClose = new DelegateCommand(() =>
            {
                // pause the media if it is playing
                if (this.MediaPlayback.IsPlaying)
                {
                    this.MediaPlayback.Pause();
                }

                // turn off instructions
                if (this.Instructions.ShowDialog)
                {
                    this.Instructions.ShowDialog = false;
                }

                // bugfix FTR-127584
                if (this.IsDirty)
                {
                    ShowCancelConfirmaton();
                }
            });

            // cancel edit operation
            this.CmdCancel = new DelegateCommand(() =>
            {
                // pause the media if it is playing
                if (this.MediaPlayback.IsPlaying)
                {
                    this.MediaPlayback.Pause();
                }

                // turn off instructions
                if (this.Instructions.ShowDialog)
                {
                    this.Instructions.ShowDialog = false;
                }

                // ignore any changes
                if (this.IsDirty)
                {
                    ShowCancelConfirmaton();
                }
                else
                {
                     // With nothing pending, cancel exits at once. ExitWithoutSave releases file
                     // locks, may rewrite the original metadata file, deletes the working
                     // directory and raises EditCancelled.
                     this.ExitWithoutSave();
                }               
            });

            // apply pending changes
            this.CmdApply = new DelegateCommand(() =>
            {
                // Apply keeps the editor open. When the editor reports 100 percent, ReInitMedia
                // reloads the edited media, because _exitAfterApply stays false unless CmdDone set
                // it.
                ApplyChanges();
            });

            // apply pending changes and save.. exit..
            this.CmdDone = new DelegateCommand(() =>
            {
                // Done outside Playback means an edit is selected but not yet applied. The session
                // is marked dirty and flagged to save and exit once the editor reports completion,
                // and the edit is then applied. An edit that ApplyChanges rejects during
                // validation returns before the editor starts.
                if (this.Mode != EditMode.Playback)
                {                    
                    IsDirty = true; // bugfix FTR-66419 
                    _exitAfterApply = true;
                    ApplyChanges();                    
                }
                else
                {                 
                    // In Playback no edit is pending, so the only question is whether an earlier
                    // apply dirtied the session: save if so, otherwise leave without touching
                    // files.
                    if (this.IsDirty)
                    {
                        // save and exit..
                        SaveAndExit();
                    }
                    else
                    {
                        ExitWithoutSave();
                    }                                        
                }
            });

            // check if any corrupt media
            bool hasPpt = _originalMetadata.Recordings.Any(x => x.MediaType == MediaType.Presentation);

            // When a presentation is present it is treated as the first recording throughout this
            // class. It is skipped here because the corruption check probes MP4 files.
            var media = hasPpt ? _originalMetadata.Recordings.Skip(1) : _originalMetadata.Recordings;
            // GetCorruptMedia returns a deferred query. Any() below stops at the first corrupt
            // match, so not every file is necessarily probed.
            var corrupt = GetCorruptMedia(media);

            bool hasCorrupt = corrupt.Any();

            // A single corrupt recording among those checked disables both Trim and Chop for the
            // whole session.
            this.Trim = new EditOperationViewModel()
            {
                CmdOperate = new DelegateCommand(() => ChangeMode(EditMode.Trim)),
                CanOperate = !hasCorrupt,
            };

            this.Chop = new EditOperationViewModel()
            {
                CmdOperate = new DelegateCommand(() => ChangeMode(EditMode.Chop)),
                CanOperate = !hasCorrupt,
            };

            var primaryMedia = _originalMetadata.GetPrimaryMediaInfo();
            // Titles and credits require all of the following: no corrupt media, no presentation,
            // a non-audio primary, exactly one recording, and a natural size of at least 630 by
            // 360. For example, a single 1280x720 video qualifies, while a 640x352 one fails on
            // height.
            bool canAddTitleCredits = !hasCorrupt &&
                !hasPpt &&
                primaryMedia.MediaType != MediaType.Audio &&
                primaryMedia.MediaNaturalWidth >= MinMediaWidth &&
                primaryMedia.MediaNaturalHeight >= MinMediaHeight &&
                _originalMetadata.Recordings.Length == 1;

            // Both slide commands receive the slide editor's UIElement as their parameter and keep
            // it in _slideVisual. ApplyChanges later rasterizes that element, so a slide mode must
            // be entered through these commands before applying.
            this.AddTitles = new EditOperationViewModel()
            {
                CmdOperate = new DelegateCommand<UIElement>((UIElement visual) =>
                {
                    _slideVisual = visual;
                    ChangeMode(EditMode.AddTitles);
                }),

                CanOperate = canAddTitleCredits,
                ExecutedOnce = _originalMetadata.ClientData.StartSlide != null && !string.IsNullOrEmpty(_originalMetadata.ClientData.StartSlide.Theme)
            };

            // Credits mirror titles but read and write EndSlide instead of StartSlide.
            // ExecutedOnce starts true when the session already carries a credits slide with a
            // theme.
            this.AddCredits = new EditOperationViewModel()
            {
                CmdOperate = new DelegateCommand<UIElement>((UIElement visual) =>
                {
                    _slideVisual = visual;
                    ChangeMode(EditMode.AddCredits);
                }),

                CanOperate = canAddTitleCredits,
                ExecutedOnce = _originalMetadata.ClientData.EndSlide != null && !string.IsNullOrEmpty(_originalMetadata.ClientData.EndSlide.Theme)
            };

            // Both theme commands step the slide collection's active theme, then copy its text
            // area, background and font into SlideInfo through UpdateSlideTheme.
            this.CmdNextTheme = new DelegateCommand(() =>
            {
                _slideCollection.Next();
                UpdateSlideTheme();
            });

            this.CmdPreviousTheme = new DelegateCommand(() =>
            {
                _slideCollection.Previous();
                UpdateSlideTheme();
            });
        }

        #endregion
        #region durationToColumnWidthConverter

        /// <summary>
        /// Callback when edit operation is completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnEditOperationCompleted(object sender, EventArgs args)
        {
            // This handler runs on every ProgressChanged from the editor, and only a value of
            // exactly 100 triggers the reload. Both branches go through the dispatcher because
            // they change bound view-model state. For example, progress 40 shows a determinate bar
            // at 40, and progress 100 queues ReInitMedia.
            if (_mediaEditor.Progress == 100)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // IsProcessing is left on here. The MediaLoaded handler in the constructor
                        // turns it off once the reloaded media has finished loading.
                        this.Processing.Progress = 100;
                        ReInitMedia(_mediaEditor.Mode);
                    }));
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.Processing.IsProcessing = true;
                    this.Processing.IsIndeterminate = false;
                    this.Processing.Progress = _mediaEditor.Progress;                   
                }));
            }
        }

        /// <summary>
        /// helper to raise the EditComplete event
        /// </summary>
        protected void OnEditComplete()
        {
            if (EditComplete != null)
            {
                // Raised by ExitWithoutSave's callers and the save paths only after EditedMetadata
                // has been set.
                EditComplete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// helper to raise the EditCancelled event
        /// </summary>
        protected void OnEditCancelled()
        {
            if (EditCancelled != null)
            {
                EditCancelled(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// helper to raise the Notify event
        /// </summary>
        protected void OnNotify(UserInteractionEventArg e)
        {
            if (Notify != null)
            {
                // SaveAndExit depends on a Notify subscriber to present its choices and call
                // ActionDoneCallback. With no subscriber, nothing further happens on that path.
                Notify(this, e);
            }
        }

        #endregion
        #region slideEvents

        /// <summary>
        /// Unwire Slide Events
        /// </summary>
        private void UnwireSlideEvents()
        {
            // These remove the three handlers that ChangeMode attaches before each download. Both
            // the completion and error callbacks call this method, so a later download does not
            // stack duplicate handlers on the singleton manager, and the manager stops holding a
            // reference to this view model.
            SlidesDownloadManager.Instance.SlidesDownloadCompleted -= OnDownloadCompleted;
            SlidesDownloadManager.Instance.SlidesDownloadProgress -= OnDownloadProgress;
            SlidesDownloadManager.Instance.SlidesDownloadError -= OnDownloadError;
        }

        /// <summary>
        /// Callback when the slides download fails
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnDownloadError(object sender, EventArgs args)
        {
            // The error path still calls UpdateSlideInfo, so the slide editor is filled from
            // existing metadata with whatever themes LoadSlides can find. It also clears the busy
            // indicator that ChangeMode turned on.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.Notification.IsError = true;
                this.Notification.Message = LocalizationManager.GetValue("Edit_SlideDownloadError");
                this.Notification.Timeout = 0;
                this.Notification.IsNotificationShown = true;
                this.Processing.IsProcessing = false;
                UnwireSlideEvents();
                UpdateSlideInfo(_mode);
            }));
        }

        /// <summary>
        /// Callback when the slides download progresses
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnDownloadProgress(object sender, MediaEditProgressChangedEventArgs args)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // EditPercentage feeds the determinate bar that ChangeMode enabled by setting
                // IsIndeterminate to false.
                this.Processing.Progress = args.EditPercentage;
            }));
        }

        /// <summary>
        /// Callback when slides have been downloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnDownloadCompleted(object sender, EventArgs args)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // SlideInfo is filled for _mode as it stands when the download finishes, which is
                // the mode current at that moment rather than necessarily the mode that started
                // the download.
                UnwireSlideEvents();
                UpdateSlideInfo(_mode);
                this.Processing.IsProcessing = false;
            }));
        }
        #endregion
        #region PrivateMethods

        /// <summary>
        /// Initialize media for editing
        /// </summary>
        private void InitMedia()
        {
            // log
            _logger.Log("Edit: InitMedia started");

            // turn on busy indicator - indeterminate
            this.Processing.IsProcessing = true;
            // The bar stays indeterminate until thumbnail loading or an edit reports real
            // progress.
            this.Processing.IsIndeterminate = true;

            // copy the media to a temporary location to run 
            // edit ops
            _metadata = MediaReplicator.StageMedia(_originalMetadata, "_" + _originalMetadata.SessionID);

            // bugfix FTR-68542
            _metadata.Duration = GetPrimaryMediaDuration(_metadata);

            // gobble the thumbnails...
            _logger.Log("Edit: Loading thumbnails");
            // A new thumbnails view model is created before the corruption check, so Thumbs is
            // never null after InitMedia, even on the early return below.
            this.Thumbs = new ThumbnailsViewModel();

            // bugfix FTR-67078 - check for corruption...
            var recs = this.PrimaryMediaType == MediaType.Presentation
                 ? _metadata.Recordings.Skip(1) : _metadata.Recordings;

            // ToArray runs the native check once per file and gives a Length to compare against
            // the recording count.
            var corrupt_media = GetCorruptMedia(recs).ToArray();

            if (corrupt_media.Any())
            {
                _logger.Log("Edit: The following media are corrupt and may cause playback issues: " + string.Join(",", corrupt_media.Select(x => x.ID)));
                // The all-corrupt test compares against every recording. For presentations, recs
                // already excludes recording 0, so the case where every video is corrupt is caught
                // in the presentation branch below using Length - 1. For example, with three
                // recordings and two corrupt videos this shows the partial warning, and the
                // presentation branch then reports the presentation error.
                if (corrupt_media.Length == _metadata.Recordings.Length)
                {
                    // all recordings are corrupt
                    this.Notification.IsError = true;
                    this.Notification.Message = LocalizationManager.GetValue("Edit_AllMediaCorrupt");
                    this.Notification.Timeout = 0;
                    this.Notification.IsNotificationShown = true;
                    this.Processing.IsProcessing = false;

                    // Returning here leaves playback unloaded, Mode unchanged and the processing
                    // indicator off, so the user only has the notification and the exit commands.
                    return;
                }
                else
                {
                    // bugfix FTR-66469
                    this.Notification.IsError = true;
                    this.Notification.Message = LocalizationManager.GetValue("Edit_SomeMediaCorrupt");
                    this.Notification.Timeout = 0;
                    // Partial corruption only warns. Loading continues with the busy indicator
                    // still on, and it is cleared later when the media loads.
                    this.Notification.IsNotificationShown = true;
                }
            }

            // check the media type...
            switch (this.PrimaryMediaType)
            {
                case MediaType.Audio:
                    {
                        // Audio has no thumbnails to wait for, so playback loads at once and the
                        // selection spans the whole floored duration.
                        _logger.Log("Edit: Loading Audio-only MediaPlayback");
                        // load the media
                        this.MediaPlayback.Load(_metadata);

                        _logger.Log("Edit: Resetting Selection");
                        // load
                        this.Selection.Total = Math.Floor(_metadata.Duration);
                        // The selection total was floored to whole seconds just above; for
                        // example, 93.8 s gives a total of 93. The selection then starts out
                        // covering the full range.
                        this.Selection.Start = 0;
                        this.Selection.End = this.Selection.Total;

                        // bugfix FTR-67466
                        ChangeMode(EditMode.Playback);
                    }
                    break;

                case MediaType.Presentation:
                    {

                        try
                        {
                            // Throwing reuses the catch block's presentation error path when every
                            // video tied to the presentation failed the check.
                            if (corrupt_media.Length == _metadata.Recordings.Length - 1)
                            {
                                throw new Exception("All associated mp4s with the ppt are corrupted. No point in playback");
                            }
                            _stateMachine = new PresentationStateMachine();
                            // The state machine loads from the staged copy of recording 0. It
                            // supplies presentation thumbnails here and receives the cuts made in
                            // ApplyChanges.
                            _stateMachine.Load(_metadata.Recordings[0].GetFullFilePath());

                        }
                        catch (Exception ex)
                        {
                            _logger.LogError("Edit: Exception loading presentation", ex);
                            this.Notification.IsError = true;
                            this.Notification.Message = LocalizationManager.GetValue("Edit_PPTCorrupt");
                            this.Notification.Timeout = 0;
                            this.Notification.IsNotificationShown = true;
                            this.Processing.IsProcessing = false;
                            // Breaking out leaves thumbnails and playback unloaded, with the error
                            // banner as the only feedback.
                            break;
                        }

                        // Playback is loaded only after thumbnails finish. The handler is attached
                        // before Thumbs.Load so the completion event cannot be missed.
                        this.Thumbs.ThumbsLoaded += (sender, args) =>
                        {
                            // raise a property changed event only if the media is edited (FTR-64532)
                            // this means that the initial thumbnail load should not raise a property changed
                            // event -- when we do this property changed event is raised within this class
                            _logger.Log("Edit: Thumbnails Loaded");
                            // Clearing IsDirty after the first load means that reaching Playback
                            // counts as no pending change. ReInitMedia's handler sets it to true
                            // instead.
                            IsDirty = false;

                            _logger.Log("Edit: Loading PPT MediaPlayback");
                            // load the media
                            this.MediaPlayback.Load(_metadata);

                            _logger.Log("Edit: Resetting Selection");
                            // load
                            this.Selection.Total = Math.Floor(_metadata.Duration);
                            this.Selection.Start = 0;
                            this.Selection.End = this.Selection.Total;

                            ChangeMode(EditMode.Playback);
                        };

                        this.Processing.Info = LocalizationManager.GetValue("Edit_GeneratingThumbnails");
                        // The presentation's thumbnails come from the state machine rather than
                        // from the metadata.
                        this.Thumbs.Load(_stateMachine);
                    }
                    break;

                default:
                    {
                        this.Thumbs.ThumbsLoaded += (sender, args) =>
                        {
                            // raise a property changed event only if the media is edited (FTR-64532)
                            // this means that the initial thumbnail load should not raise a property changed
                            // event -- when we do this property changed event is raised within this class
                            _logger.Log("Edit: Thumbnails Loaded");
                            IsDirty = false;

                            _logger.Log("Edit: Loading Video MediaPlayback");
                            // load the media
                            this.MediaPlayback.Load(_metadata);

                            _logger.Log("Edit: Resetting Selection");
                            // load
                            this.Selection.Total = Math.Floor(_metadata.Duration);
                            this.Selection.Start = 0;
                            this.Selection.End = this.Selection.Total;

                            ChangeMode(EditMode.Playback);
                        };

                        this.Processing.Info = LocalizationManager.GetValue("Edit_GeneratingThumbnails");
                        // For video sessions the thumbnails are built from the staged metadata,
                        // which may hold more than one recording.
                        this.Thumbs.Load(_metadata);  
                    }
                    break;
            }
        }

        /// <summary>
        /// Initialize media for editing
        /// </summary> 
        private void ReInitMedia(EditMode prevMode)
        {
            // log
            _logger.Log("Edit:Re-Init Media started after edit operation");

            // release all the locks
            this.MediaPlayback.ReleaseFiles();

            // clear the thumbnails
            this.Thumbs.Thumbnails.Clear();
            // Thumbs is cleared and then set to null. A new instance is created below only when
            // the editor stays open; on the save-and-exit path Thumbs remains null.
            this.Thumbs = null;

            // EditedFiles is indexed from 0 over the files that were passed to the editor. For
            // presentations that list excluded recording 0, so recording i maps to EditedFiles[i -
            // 1]. For example, recordings 1 and 2 map to EditedFiles 0 and 1. Titles and credits
            // pass every recording, and they are never enabled for presentations.
            bool hasPpt = this.PrimaryMediaType == MediaType.Presentation;

            // take the edited media...
            for (int i = hasPpt ? 1 : 0; i < _metadata.Recordings.Length; i++)
            {
                // update
                MediaReplicator.ReplaceMediaMetadata(_metadata, _metadata.Recordings[i].ID,
                    _mediaEditor.EditedFiles[i - (hasPpt ? 1 : 0)]);
            }

            // bugfix FTR-68542
            _metadata.Duration = GetPrimaryMediaDuration(_metadata);

            // The duration has already been recomputed from the replaced files. The save is queued
            // on the dispatcher, so it runs after this progress callback has returned.
            if (_exitAfterApply)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    SaveAndExit();
                }));                
            }
            else
            {
                // gobble the thumbnails...
                _logger.Log("Edit: Loading thumbnails");
                this.Thumbs = new ThumbnailsViewModel();

                // check the media type...
                switch (this.PrimaryMediaType)
                {
                    case MediaType.Audio:
                        {
                            // For audio, the session returns to Playback first, then reloads at
                            // once because there are no thumbnails to wait for. The seek below
                            // puts the play head back at 0 after the edit.
                            ChangeMode(EditMode.Playback);

                            this.Processing.Info = LocalizationManager.GetValue("Edit_LoadingAudio");
                            _logger.Log("Edit: Loading Audio MediaPlayback");
                            // load the media
                            this.MediaPlayback.Load(_metadata);

                            _logger.Log("Edit: Resetting Selection");
                            // load
                            this.Selection.Total = Math.Floor(_metadata.Duration);
                            this.Selection.Start = 0;
                            this.Selection.End = this.Selection.Total;

                            // seek beginning - play head needs to be at the beginning
                            this.MediaPlayback.Seek(0);

                            // set the message
                            this.IsDirty = true;  //PLAT-183 [Edit Operations] : User should be able to trim audio file without double confirmation
                        }
                        break;
                    default:
                        {
                            // Video and presentation sessions reload only after the new thumbnails
                            // are ready. This handler marks the session dirty because the reload
                            // follows an applied edit.
                            this.Thumbs.ThumbsLoaded += (sender, args) =>
                            {
                                ChangeMode(EditMode.Playback);

                                _logger.Log("Edit: Thumbnails Loaded");

                                // reload media                     
                                this.Processing.Info = LocalizationManager.GetValue("Edit_LoadingVideo");
                                _logger.Log("Edit: Loading Video MediaPlayback");
                                // load the media
                                this.MediaPlayback.Load(_metadata);

                                _logger.Log("Edit: Resetting Selection");
                                // load
                                this.Selection.Total = Math.Floor(_metadata.Duration);
                                this.Selection.Start = 0;
                                this.Selection.End = this.Selection.Total;

                                // seek beginning - play head needs to be at the beginning
                                this.MediaPlayback.Seek(0);

                                // set the message
                                this.IsDirty = true;
                            };

                            this.Processing.Info = LocalizationManager.GetValue("Edit_GeneratingThumbnails");

                            // A fresh state machine is loaded from recording 0's file, which
                            // ApplyChanges overwrote with the cut presentation during Trim or
                            // Chop.
                            if (hasPpt)
                            {
                                _stateMachine = new PresentationStateMachine();
                                _stateMachine.Load(_metadata.Recordings[0].GetFullFilePath());
                                this.Thumbs.Load(_stateMachine);
                            }
                            else
                            {
                                this.Thumbs.Load(_metadata);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Display confirmation
        /// </summary>
        private void ShowCancelConfirmaton()
        {
            this.DisplayCancelConfirmation = true;

            // A parameter of true hides the dialog and discards the session through
            // ExitWithoutSave. A parameter of false only hides the dialog and leaves all edits and
            // the current mode as they were.
            this.CmdConfirmCancel = new DelegateCommand<bool>((cancelConfirmed) =>
                {
                    // confirm the operation
                    if (cancelConfirmed)
                    {
                        this.DisplayCancelConfirmation = false;
                        ExitWithoutSave();
                    }
                    else
                    {
                        this.DisplayCancelConfirmation = false;
                    }
                });
        }

        /// <summary>
        /// Change the mode
        /// </summary>
        /// <param name="mode"></param>
        private void ChangeMode(EditMode mode)
        {
            _logger.Log("Edit: Changing mode to " + mode);
            if (mode != EditMode.Playback)
            {
                // Choosing the active edit mode again acts as a toggle. It returns to Playback
                // through the simple path, rewinds to 0 and pauses, and returns before any slide
                // download starts.
                if (this.Mode == mode)
                {
                    // revert back to playback... 
                    ChangeMode(EditMode.Playback);

                    //bugfix BB-774, user should be able to go back to beginning when the edit mode is cancelled
                    this.MediaPlayback.Seek(0);

                    this.MediaPlayback.Pause();

                    return;
                }
                else
                {
                    // Leaving Playback for an edit mode closes the instructions dialog if it is
                    // still showing.
                    if (this.Mode == EditMode.Playback && mode != EditMode.Playback)
                    {
                        // bugfix FTR-66222

                        // the user is exiting the intro mode?
                        if (this.Instructions.ShowDialog)
                        {
                            _logger.Log("Edit: Hiding Instructions");
                            this.Instructions.ShowDialog = false;
                        }
                    }
                }
            }

            // Mode is assigned before the pause and before the slide download, so bindings switch
            // to the new edit view immediately.
            this.Mode = mode;
            if (mode != EditMode.Playback)
            {
                // pause the video..
                if (this.MediaPlayback != null)
                {
                    _logger.Log("Edit: Calling  MediaPlayback.Pause()");
                    // Every edit mode starts from position 0 with playback paused.
                    this.MediaPlayback.Seek(0);

                    this.MediaPlayback.Pause();
                }
            }

            // bugfix FTR-69094
            if (mode == EditMode.AddCredits || mode == EditMode.AddTitles)
            {
                // download slides...
                if (SlidesDownloadManager.Instance.SlidesDownloaded)
                {
                    // When slides are already present, SlideInfo is filled synchronously.
                    // Otherwise the completion or error callback fills it later.
                    UpdateSlideInfo(mode);
                }
                else
                {
                    _logger.Log("Edit: Downloading slides");
                    // turn on busy indicator
                    this.Processing.Info = LocalizationManager.GetValue("S_DownloadSlidesProgressText");
                    this.Processing.IsProcessing = true;
                    this.Processing.IsIndeterminate = false;

                    // The download runs on a thread-pool thread, and the handlers are attached
                    // there just before it starts. The callbacks marshal back to the dispatcher
                    // and remove the handlers again.
                    ThreadPool.QueueUserWorkItem((a) =>
                        {
                            SlidesDownloadManager.Instance.SlidesDownloadCompleted += OnDownloadCompleted;
                            SlidesDownloadManager.Instance.SlidesDownloadProgress += OnDownloadProgress;
                            SlidesDownloadManager.Instance.SlidesDownloadError += OnDownloadError;
                            SlidesDownloadManager.Instance.PerformSlidesDownload();
                        });
                }
            }

            _logger.Log("Edit: Changed mode to " + mode);
        }

        /// <summary>
        /// Update the slide info
        /// </summary>
        /// <param name="mode"></param>
        private void UpdateSlideInfo(EditMode mode)
        {
            // The slide collection loads its themes once, on first use, after any download has
            // finished.
            if (!_slideCollection.Loaded)
            {
                // bugfix FTR-69094
                _slideCollection.LoadSlides();
            }

            // bugfix 66014 - check the existing data 
            if (mode == EditMode.AddTitles)
            {
                _logger.Log("Edit: Updating SlideInfo [Titles]");

                // An existing start slide repopulates the editor. A title made only of whitespace
                // becomes empty, while other text is kept untrimmed: "   " gives "", but " Intro "
                // stays " Intro ".
                if (_metadata.ClientData.StartSlide != null)
                {
                    // bugfix FTR-78592
                    this.SlideInfo.Title = string.IsNullOrEmpty((_metadata.ClientData.StartSlide.Title ?? "").Trim()) ? string.Empty : _metadata.ClientData.StartSlide.Title;
                    this.SlideInfo.Description = string.IsNullOrEmpty((_metadata.ClientData.StartSlide.Description ?? "").Trim()) ? string.Empty : _metadata.ClientData.StartSlide.Description;

                    if (!string.IsNullOrEmpty(_metadata.ClientData.StartSlide.Theme))
                    {
                        // A theme is applied only when one is stored; otherwise the collection
                        // keeps its current theme.
                        _slideCollection.SetTheme(_metadata.ClientData.StartSlide.Theme);                        
                    }
                    
                    this.AddTitles.ExecutedOnce = true;                    
                }
                else
                {
                    // With no stored slide the text is cleared, but the collection's active theme
                    // stays whatever was chosen last.
                    this.SlideInfo.Title = string.Empty;
                    this.SlideInfo.Description = string.Empty; 
                }
            }
            else if (mode == EditMode.AddCredits)
            {
                _logger.Log("Edit: Updating SlideInfo [Credits]");

                if (_metadata.ClientData.EndSlide != null)
                {
                    // bugfix FTR-78592
                    this.SlideInfo.Title = string.IsNullOrEmpty((_metadata.ClientData.EndSlide.Title ?? "").Trim()) ? string.Empty : _metadata.ClientData.EndSlide.Title;
                    this.SlideInfo.Description = string.IsNullOrEmpty((_metadata.ClientData.EndSlide.Description ?? "").Trim()) ? string.Empty : _metadata.ClientData.EndSlide.Description;


                    if (!string.IsNullOrEmpty(_metadata.ClientData.EndSlide.Theme))
                    {
                        _slideCollection.SetTheme(_metadata.ClientData.EndSlide.Theme);                        
                    }
                    
                    this.AddCredits.ExecutedOnce = true;                    
                }
                else
                {
                    this.SlideInfo.Title = string.Empty;
                    this.SlideInfo.Description = string.Empty; 
                }
            }
            // bugfix FTR-69094
            UpdateSlideTheme();
        }

        /// <summary>
        /// Apply the pending changes
        /// </summary>
        private void ApplyChanges()
        {
             // The counter is incremented before validation, so a trim or chop rejected below is
             // still counted in the instrumentation data.
             _logger.Log("Edit: Applying Changes...");
            // book keeping
            _opeartionCounts[this.Mode] = _opeartionCounts[this.Mode] + 1;

            // Playback matches no case, so applying in Playback changes nothing but the counter.
            switch (this.Mode)
            {
                case EditMode.Trim:
                    // bugfix FTR-66624
                    string msg;
                    // Selection values are truncated to whole seconds before validation; for
                    // example, a start of 12.9 is passed as 12. When validation fails, msg carries
                    // the text shown to the user.
                    if (!VideoEditor.CanTrim((int)this.Selection.Start, (int)this.Selection.End, (int)this.Selection.Total, out msg))
                    {
                        _logger.Log("Edit: Cannot trim because " + msg);
                        this.Notification.Message = msg;
                        this.Notification.IsError = true;
                        this.Notification.IsNotificationShown = true;
                        // The early return leaves processing off, ExecutedOnce unchanged and
                        // nothing sent to the editor.
                        return;
                    }

                    this.Trim.ExecutedOnce = true;
                    this.Processing.IsProcessing = true;
                    this.Processing.Progress = 0;
                    this.Processing.Info = LocalizationManager.GetValue("S_TrimProgressText");

                    _logger.Log("Edit: Starting trim");
                    int toskip = 0;
                    // _stateMachine is non-null only for presentations, because only the
                    // presentation branches create it. Recording 1 is the first video, and its
                    // keyframes are queried.
                    if (_stateMachine != null)
                    {
                        double fkf = this.Selection.Start;
                        double bkf = 0;
                        // fkf and bkf are passed by reference. The value bkf holds after the call
                        // marks the end of the leading range cut from the presentation.
                        PrineraAVSPInvoke.CL_MediaGetKeyframeTimeStamp(_metadata.Recordings[1].GetFullFilePath(), ref fkf, ref bkf);
                        // The later range, from Selection.End to the presentation's full duration,
                        // is cut before the leading range, so its bounds are taken from the
                        // timeline as it was before any cut.
                        _stateMachine.Cut(Selection.End, _stateMachine.Duration.TotalSeconds);
                        _stateMachine.Cut(0, bkf);
                        // The cut presentation overwrites recording 0's staged file, which
                        // ReInitMedia reloads afterwards.
                        _stateMachine.Save(_metadata.Recordings[0].GetFullFilePath());
                        toskip = 1;
                    }

                    // Completion is reported through the editor's ProgressChanged event, which
                    // OnEditOperationCompleted handles.
                    _mediaEditor.TrimMedia(_metadata.Recordings.Skip(toskip).Select(x => x.GetFullFilePath()).ToArray(),
                        (int)this.Selection.Start,
                        (int)this.Selection.End);
                    break;

                case EditMode.Chop:
                    // bugfix FTR-66624
                    string msg1;
                    // Chop validation also receives the total, since the removed middle range is
                    // checked against the whole length.
                    if (!VideoEditor.CanChop((int)this.Selection.Start, (int)this.Selection.End, (int)this.Selection.Total, out msg1))
                    {
                        _logger.Log("Edit: Cannot chop because " + msg1);
                        this.Notification.Message = msg1;
                        this.Notification.IsError = true;
                        this.Notification.IsNotificationShown = true;
                        return;
                    }
                    this.Chop.ExecutedOnce = true;
                    this.Processing.IsProcessing = true;
                    this.Processing.Progress = 0;
                    this.Processing.Info = LocalizationManager.GetValue("S_ChopProgressText");

                    _logger.Log("Edit: Starting chop");
                    int toskip2 = 0;
                    if (_stateMachine != null)
                    {
                        // For chop the keyframe query starts from Selection.End. The value akf
                        // holds afterwards becomes the end of the presentation range removed from
                        // Selection.Start.
                        double ekf = this.Selection.End;
                        double akf = 0;
                        PrineraAVSPInvoke.CL_MediaGetKeyframeTimeStamp(_metadata.Recordings[1].GetFullFilePath(), ref ekf, ref akf);
                        _stateMachine.Cut(Selection.Start, akf);
                        _stateMachine.Save(_metadata.Recordings[0].GetFullFilePath());
                        toskip2 = 1;
                    }
                    // Unlike trim, the editor also receives the floored total for the chop.
                    _mediaEditor.ChopMedia(_metadata.Recordings.Skip(toskip2).Select(x => x.GetFullFilePath()).ToArray(),
                         (int)this.Selection.Start,
                         (int)this.Selection.End,
                         (int)this.Selection.Total);
                    break;

                // Titles and credits share the rendering path; the mode check near the end picks
                // which slide field is written and which editor call runs.
                case EditMode.AddTitles:
                case EditMode.AddCredits:
                    // take top level video information
                    var metadata = _metadata.GetPrimaryMediaInfo();

                    // create a temporary drawing visual
                    var vis = new DrawingVisual();
                    // The slide element is painted into a DrawingVisual through a VisualBrush at
                    // its on-screen RenderSize.
                    using (var ctx = vis.RenderOpen())
                    {
                        var vb = new VisualBrush(_slideVisual);
                        ctx.DrawRectangle(vb, null, new Rect(new Point(), new Size(_slideVisual.RenderSize.Width, _slideVisual.RenderSize.Height)));
                    }

                    // The scale maps the on-screen size to the video's natural size. For example,
                    // a slide laid out at 640x360 for a 1280x720 video is scaled by 2 on each
                    // axis.
                    vis.Transform = new ScaleTransform(metadata.MediaNaturalWidth / _slideVisual.RenderSize.Width, metadata.MediaNaturalHeight / _slideVisual.RenderSize.Height);

                    // create a render target bitmap
                    var rtb = new RenderTargetBitmap(metadata.MediaNaturalWidth,
                        metadata.MediaNaturalHeight,
                        96,
                        96,
                        PixelFormats.Default);

                    // render
                    rtb.Render(vis);

                    // At 96 DPI one device-independent unit equals one pixel, so the scaled visual
                    // fills the bitmap of the video's natural pixel size.
                    PngBitmapEncoder enc = new PngBitmapEncoder();
                    BitmapFrame bf = BitmapFrame.Create(rtb);
                    enc.Frames.Add(bf);

                    // temp output file
                    var outPath = Path.Combine(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"),
                                                            _metadata.SessionID),
                                                            "Slide.png");

                    // take a snapshot
                    using (FileStream fs = File.OpenWrite(outPath))
                    {
                        // The PNG goes into the working session's directory as Slide.png and is
                        // reused by each title or credit apply. Its path is handed to the editor
                        // below.
                        enc.Save(fs);
                    }

                    this.Processing.IsProcessing = true;
                    this.Processing.Progress = 0;

                    if (this.Mode == EditMode.AddTitles)
                    {
                        this.AddTitles.ExecutedOnce = true;

                        // The slide text and the theme identifier are recorded in the working
                        // metadata, and both save paths carry them over later.
                        _metadata.ClientData.StartSlide = new Prinera.Contracts.Metadata.SlideInfo()
                        {
                            Title = this.SlideInfo.Title,
                            Description = this.SlideInfo.Description,
                            Theme = _slideCollection.BackgroundImage
                        };

                        this.Processing.Info = LocalizationManager.GetValue("S_ApplyTitles");
                        _logger.Log("Edit: Starting Add-Titles");
                        // Every recording is passed, but titles are only enabled for
                        // single-recording sessions.
                        _mediaEditor.AddTitles(_metadata.Recordings.Select(x => x.GetFullFilePath()).ToArray(), outPath);
                    }
                    else
                    {
                        this.AddCredits.ExecutedOnce = true;

                        _metadata.ClientData.EndSlide = new Prinera.Contracts.Metadata.SlideInfo()
                        {
                            Title = this.SlideInfo.Title,
                            Description = this.SlideInfo.Description,
                            Theme = _slideCollection.BackgroundImage
                        };

                        this.Processing.Info = LocalizationManager.GetValue("S_ApplyCredits");
                        _logger.Log("Edit: Starting Add-Credits");
                        _mediaEditor.AddCredits(_metadata.Recordings.Select(x => x.GetFullFilePath()).ToArray(), outPath);
                    }

                    break;
            }

        }

        /// <summary>
        /// Discard changes and exit
        /// </summary>
        private void ExitWithoutSave()
        {
            _logger.Log("Edit: Exiting without save");
            // log instructmentation data prior to exit...
            LogInstrumentationData();

            // release all the locks
            try
            {
                // Failures while releasing the playback locks are swallowed, so the exit continues
                // with the metadata handling and the directory deletion.
                this.MediaPlayback.ReleaseFiles();
            }
            catch (Exception)
            {

            }

            // An uploaded session is handed back unchanged, and its metadata file is not
            // rewritten.
            if (_originalMetadata.UploadStatus == UploadState.Uploaded)
            {
                this.EditedMetadata = _originalMetadata;
            }
            else
            {

                // bugfix FTR-60696
                for (int i = 0; i < _metadata.Recordings.Length; i++)
                {
                    // The sizes measured from the staged files are copied back, then the original
                    // metadata is saved to its own XML file while the original media files stay
                    // untouched.
                    _originalMetadata.Recordings[i].MediaNaturalWidth = _metadata.Recordings[i].MediaNaturalWidth;
                    _originalMetadata.Recordings[i].MediaNaturalHeight = _metadata.Recordings[i].MediaNaturalHeight;
                }

                // bugfix FTR-70015
                RecordingSessionMetadata.SaveToFile(_originalMetadata, Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"),
                    _originalMetadata.SessionID + ".xml"));

                this.EditedMetadata = _originalMetadata;
            }
          
            // delete the working directory
            MediaReplicator.DiretorySafeDelete(Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), _metadata.SessionID));

            // raise event...
            OnEditCancelled();
        }

        /// <summary>
        /// Save changes and exit
        /// </summary>
        private void SaveAndExit()
        {
            _logger.Log("Edit: Saving and exiting...");
            // log instructmentation data prior to exit...
            LogInstrumentationData();

            // A session that is uploaded or uploading is always saved as a new session and never
            // overwritten, whatever IsDirty says.
            if (_originalMetadata.UploadStatus == UploadState.Uploaded ||
                    _originalMetadata.UploadStatus == UploadState.Uploading)
            {
                CreateNewSave();
                OnEditComplete();
            }
            else
            {
                // bugfix FTR-66419
                if (this.IsDirty)
                {
                    // The three actions get Ids 0, 1 and 2, matching their array positions and the
                    // cases in the callback below.
                    var e = new UserInteractionEventArg(3);
                    for (int i = 0; i < e.Actions.Length; i++)
                    {
                        e.Actions[i] = new UserInteractionAction() { Id = i };
                    }

                    e.Actions[0].ActionText = LocalizationManager.GetValue("S_EditOriginal");
                    e.Actions[1].ActionText = LocalizationManager.GetValue("S_CreateNew");
                    e.Actions[2].ActionText = LocalizationManager.GetValue("S_Cancel");

                    e.UserInteractionType = UserInteractionEventArg.InteractionType.TrimMediaOptions;
                    e.ActionDoneCallback = (actionId) =>
                    {
                        // The modal flag on the main view model is cleared before the chosen
                        // action runs.
                        MainViewModel.Current.IsMediaTrimModalControl = false;
                        switch (actionId)
                        {
                            case 0:
                                OverwriteSave();
                                OnEditComplete();
                                break;
                            case 1:
                                CreateNewSave();
                                OnEditComplete();
                                break;
                            // Cancelling from this prompt discards the edits and raises
                            // EditCancelled, not EditComplete.
                            case 2:
                                ExitWithoutSave();
                                break;
                        }
                    };
                    // Nothing further happens until the Notify subscriber invokes
                    // ActionDoneCallback with one of the three Ids.
                    this.OnNotify(e);
                }
                else
                {
                    // With nothing dirty, OverwriteSave copies no media and only refreshes the
                    // original's metadata.
                    OverwriteSave();
                    OnEditComplete();
                }
            }
        }

        /// <summary>
        /// Log instrumentation data
        /// </summary>
        private void LogInstrumentationData()
        {
            // VideoType is Presentation when the primary media is a presentation. Otherwise it is
            // MultiVideo for more than one recording, or else the first recording's own type.
            // Failures are logged and swallowed so that exiting is never blocked by
            // instrumentation.
            try
            {
                // log
                AppComposer.Resolve<IInstrumentation>().LogEditUsage(new Prinera.Contracts.Instrumentation.EditUsage()
                {
                    Trims = _opeartionCounts[EditMode.Trim],
                    Chops = _opeartionCounts[EditMode.Chop],
                    Titles = _opeartionCounts[EditMode.AddTitles],
                    Credits = _opeartionCounts[EditMode.AddCredits],
                    VideoType = _originalMetadata.GetPrimaryMediaInfo().MediaType == MediaType.Presentation ?
                        MediaType.Presentation.ToString() : _originalMetadata.Recordings.Length > 1 ?
                        MediaType.MultiVideo.ToString() : _originalMetadata.Recordings.First().MediaType.ToString()
                });
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to log edit instrumentation data", ex);
            }
        }        

        /// <summary>
        /// Save -- overwriting previous data
        /// </summary>
        private void OverwriteSave()
        {
            _logger.Log("Edit: Save = Overwriting previous data");
            // release all the locks
            this.MediaPlayback.ReleaseFiles();

            // save the media 
            string editedPath = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), _metadata.SessionID);
            // editedPath is the staged working directory, and dstPath is the original session's
            // directory that receives the copies.
            string dstPath = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), _originalMetadata.SessionID);

            for (int i = 0; i < _metadata.Recordings.Length; i++)
            {
                // copy the media if it was modified... 
                if (this.IsDirty)
                {
                    string path = string.Empty;
                    // For presentation recordings, only Capture.xml inside the recording's
                    // subdirectory is copied back, replacing the existing file.
                    if (_metadata.Recordings[i].MediaType == MediaType.Presentation)
                    {
                        string xmlfil = Path.Combine(Path.Combine(editedPath, _metadata.Recordings[i].ID), "Capture.xml"); ;
                        string dstxmlfile = Path.Combine(Path.Combine(dstPath, _metadata.Recordings[i].ID), "Capture.xml");
                        File.Copy(xmlfil, dstxmlfile, true);
                    }
                    else
                    {
                        // FTR-80818
                        // check for mp4, thumbnail and web jpgs
                        path = Path.Combine(editedPath, _metadata.Recordings[i].ID + ".mp4");

                        // The MP4, the thumbnail JPG and the Web JPG are each copied only if they
                        // exist. The destination is named with the original recording's ID at the
                        // same index.
                        if (File.Exists(path))
                        {
                            File.Copy(path, Path.Combine(dstPath, _originalMetadata.Recordings[i].ID + ".mp4"), true);
                        }

                        path = Path.Combine(editedPath, _metadata.Recordings[i].ID + ".jpg");

                        if (File.Exists(path))
                        {
                            File.Copy(path, Path.Combine(dstPath, _originalMetadata.Recordings[i].ID + ".jpg"), true);
                        }

                        path = Path.Combine(editedPath, _metadata.Recordings[i].ID + "Web.jpg");

                        if (File.Exists(path))
                        {
                            File.Copy(path, Path.Combine(dstPath, _originalMetadata.Recordings[i].ID + "Web.jpg"), true);
                        }
                    }                    
                }

                // bugfix FTR-60696
                _originalMetadata.Recordings[i].MediaNaturalWidth = _metadata.Recordings[i].MediaNaturalWidth;
                // Sizes are copied back on every pass, whether or not files were copied.
                _originalMetadata.Recordings[i].MediaNaturalHeight = _metadata.Recordings[i].MediaNaturalHeight;
            }

            // update properties
            _originalMetadata.ClientData.IsEdited = this.IsDirty;
            // IsEdited mirrors IsDirty, while the slides and the duration come from the working
            // metadata. The original object is then serialized over its own XML file.
            _originalMetadata.ClientData.StartSlide = _metadata.ClientData.StartSlide;
            _originalMetadata.ClientData.EndSlide = _metadata.ClientData.EndSlide;
            _originalMetadata.Duration = _metadata.Duration;
            // LastModified uses local time.
            _originalMetadata.LastModified = DateTime.Now;

            // serialize
            RecordingSessionMetadata.SaveToFile(_originalMetadata, Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"),
                _originalMetadata.SessionID + ".xml"));

            this.EditedMetadata = _originalMetadata;

            // delete the working directory
            MediaReplicator.DiretorySafeDelete(editedPath);
        }

        /// <summary>
        /// Save -- create a new session
        /// </summary>
        private void CreateNewSave()
        {
            _logger.Log("Edit: Save = Creating new recording session");
            // release all the locks
            this.MediaPlayback.ReleaseFiles();

            // get a new session ID
            string newSessionID = Guid.NewGuid().ToString();

            // copy the metadata and change to new session ID
            RecordingSessionMetadata newMetadata = _metadata.CreateCopy();

            // change the media ids
            foreach (var media in newMetadata.Recordings)
            {
                // Every recording and the session get fresh GUIDs, so the new files and metadata
                // never collide with the original session's.
                media.ID = Guid.NewGuid().ToString();
            }

            // change the session id
            newMetadata.SessionID = newSessionID;

            // copy the media 
            string editedPath = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), _metadata.SessionID);
            // The new session's directory sits beside the working directory under the same storage
            // root.
            string newPath = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), newSessionID);

            // create the new directory where the media will reside...
            Directory.CreateDirectory(newPath);

            // -1 means no presentation. When set, it holds the index of the last presentation
            // recording, whose directory is copied after the loop.
            int pptMediaIndex = -1;
            for (int i = 0; i < _metadata.Recordings.Length; i++)
            {
                string file = string.Empty;
                if (_metadata.Recordings[i].MediaType != MediaType.Presentation)
                {
                    file = Path.Combine(editedPath, _metadata.Recordings[i].ID + ".mp4");

                    // Files are copied only when present and are renamed to the new recording IDs.
                    if (File.Exists(file))
                    {
                        File.Copy(file, Path.Combine(newPath, newMetadata.Recordings[i].ID + ".mp4"), true);
                    }

                    file = Path.Combine(editedPath, _metadata.Recordings[i].ID + ".jpg");

                    if (File.Exists(file))
                    {
                        File.Copy(file, Path.Combine(newPath, newMetadata.Recordings[i].ID + ".jpg"), true);
                    }

                    file = Path.Combine(editedPath, _metadata.Recordings[i].ID + "Web.jpg");

                    if (File.Exists(file))
                    {
                        File.Copy(file, Path.Combine(newPath, newMetadata.Recordings[i].ID + "Web.jpg"), true);
                    }                    

                    // update the metadata to reflect the new file
                    newMetadata.Recordings[i].UploadState = UploadState.NotUploaded;
                    // Each video's RelativePath points at its MP4 inside the new session
                    // directory, and the recording is marked as not uploaded.
                    newMetadata.Recordings[i].RelativePath = Path.Combine(newSessionID, newMetadata.Recordings[i].ID + ".mp4");
                }
                else
                {
                    //Copy thumbnail and jpeg
                    pptMediaIndex = i;

                    file = Path.Combine(editedPath, _metadata.Recordings[i].ID + ".jpg");

                    if (File.Exists(file))
                    {
                        File.Copy(file, Path.Combine(newPath, newMetadata.Recordings[i].ID + ".jpg"), true);
                    }

                    file = Path.Combine(editedPath, _metadata.Recordings[i].ID + "Web.jpg");

                    if (File.Exists(file))
                    {
                        File.Copy(file, Path.Combine(newPath, newMetadata.Recordings[i].ID + "Web.jpg"), true);
                    }

                    newMetadata.Recordings[i].UploadState = UploadState.NotUploaded;
                }
            }

            // The presentation's subdirectory is copied as a whole, and its RelativePath names the
            // directory rather than a file.
            if (pptMediaIndex != -1)
            {
                //Handle directories seperately
                MediaReplicator.DirectoryCopy(Path.Combine(editedPath, _metadata.Recordings[pptMediaIndex].ID), Path.Combine(newPath, newMetadata.Recordings[pptMediaIndex].ID));
                
                // update the metadata to reflect the new file
                newMetadata.Recordings[pptMediaIndex].RelativePath = Path.Combine(newSessionID, newMetadata.Recordings[pptMediaIndex].ID);
                newMetadata.Recordings[pptMediaIndex].UploadState = UploadState.NotUploaded;
            }

            // update properties
            newMetadata.ClientData.IsEdited = false;
            // The new session starts with IsEdited false but keeps the edited slides and duration.
            newMetadata.ClientData.StartSlide = _metadata.ClientData.StartSlide;
            newMetadata.ClientData.EndSlide = _metadata.ClientData.EndSlide;
            newMetadata.Duration = _metadata.Duration;                       
            newMetadata.LastModified = System.DateTime.Now;

            // serialize
            RecordingSessionMetadata.SaveToFile(newMetadata, Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"),
                newMetadata.SessionID + ".xml"));

            // The working directory is deleted only after the new metadata has been written and
            // assigned.
            this.EditedMetadata = newMetadata;

            // delete the working directory
            MediaReplicator.DiretorySafeDelete(editedPath);
        }

        /// <summary>
        /// Helper to get the duration of the primary media
        /// during runtime
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns></returns>
        private double GetPrimaryMediaDuration(RecordingSessionMetadata metadata)
        {
            // For presentations the duration comes from recording 1, the first video, because
            // recording 0 is the presentation file. In the constructor PrimaryMediaType is set
            // before this is first called.
            if (this.PrimaryMediaType == MediaType.Presentation)
            {
                return MediaInfo.GetDuration(metadata.Recordings[1].GetFullFilePath());
            }
            else
                return MediaInfo.GetDuration(metadata.GetPrimaryMediaFile());
        }

        /// <summary>
        /// Helper to get a list of corrupt media
        /// </summary>
        /// <returns></returns>
        private IEnumerable<RecordingSessionMedia> GetCorruptMedia(IEnumerable<RecordingSessionMedia> recordings)
        {
            // Each recording's file is probed by the native check, and any nonzero result counts
            // as corrupt. The query is deferred, so each enumeration probes the files again.
            return from x in recordings
                   where PrineraAVSPInvoke.CL_MediaProcessCheckMP4file(x.GetFullFilePath()) != 0
                   select x;
        }

        /// <summary>
        /// Update the slide theme
        /// </summary>
        private void UpdateSlideTheme()
        {
            var setting = _slideCollection.ActiveSlideSettings;
            // The theme stores its text area as edges, and Rect takes position and size. For
            // example, left 10, top 20, right 90 and bottom 50 give Rect(10, 20, 80, 30).
            this.SlideInfo.TextArea = new Rect(
                    setting.TextArea.Left,
                    setting.TextArea.Top,
                    setting.TextArea.Right - setting.TextArea.Left,
                    setting.TextArea.Bottom - setting.TextArea.Top);

            this.SlideInfo.Background = _slideCollection.BackgroundImage;
            // An empty family falls back to Arial. Alignment maps Left and Right directly, and
            // every other value becomes Center.
            this.SlideInfo.FontInfo = new FontViewModel()
            {
                Color = GetColor(setting.Font.HexColor),

                Family = string.IsNullOrEmpty(setting.Font.Family) ? new FontFamily("Arial") : new FontFamily(setting.Font.Family),
                Size = 0,
                Style = setting.Font.Italic ? FontStyles.Italic : FontStyles.Normal,
                Weight = setting.Font.Bold ? FontWeights.Bold : FontWeights.Normal,
                TextAlign = setting.Font.Align == Contracts.Interfaces.VideoTemplate.FontData.FontAlign.Left ? TextAlignment.Left :
                            setting.Font.Align == Contracts.Interfaces.VideoTemplate.FontData.FontAlign.Right ? TextAlignment.Right : TextAlignment.Center,
            };

            // ThemeUpdated is a signal name rather than a property, raised so listeners refresh
            // the slide preview. The constructor raises it too.
            FirePropertyChangedEvent("ThemeUpdated");
        }

        /// <summary>
        /// Convert html hex color formate to windows color
        /// </summary>
        /// <param name="hexColor"></param>
        /// <returns></returns>
        Color GetColor(string hexColor)
        {
            // The starting value is opaque black (A 255, RGB 0), so any length other than 3 or 6
            // digits returns opaque black.
            Color color = new Color()
            {
                A = 255
            };

            try
            {
                // Every '#' is removed, not only a leading one.
                if (hexColor.IndexOf('#') != -1)
                    hexColor = hexColor.Replace("#", string.Empty);

                // Six digits are read as pairs: "1E90FF" gives R 30, G 144, B 255.
                if (hexColor.Length == 6)
                {
                    color.R = byte.Parse(hexColor.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    color.G = byte.Parse(hexColor.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    color.B = byte.Parse(hexColor.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                else if (hexColor.Length == 3)
                {
                    // Three digits are each doubled: "F0A" becomes FF, 00 and AA, giving R 255, G
                    // 0, B 170.
                    color.R = byte.Parse(hexColor[0].ToString() + hexColor[0].ToString(CultureInfo.InvariantCulture), System.Globalization.NumberStyles.AllowHexSpecifier);
                    color.G = byte.Parse(hexColor[1].ToString() + hexColor[1].ToString(CultureInfo.InvariantCulture), System.Globalization.NumberStyles.AllowHexSpecifier);
                    color.B = byte.Parse(hexColor[2].ToString() + hexColor[2].ToString(CultureInfo.InvariantCulture), System.Globalization.NumberStyles.AllowHexSpecifier);
                }
            }
            catch (Exception)
            {
                //exception will handled through the default coloe
                color = Colors.Black;
            }
            // A null or non-hex input throws inside the try block and ends as Colors.Black.
            return color;
        }

        #endregion
    }
}
