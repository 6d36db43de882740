/*
 * The main window's code-behind takes the view model as its DataContext and listens for that view
 * model's user-interaction events. It answers each event with either an in-window modeless
 * notification or a modal ModalControl overlay that has two to four buttons. Every modal button
 * uses one shared command, which passes the chosen action id to the callback saved for the most
 * recent request. Static PositionScreen puts a window in the bottom-right corner of a monitor and
 * converts device pixels to WPF units; it finds the monitor through MainWindowHandle, which
 * OnWindowSourceInitialized records. Media-controller events hide the overlay or clear its
 * metadata flag, and those changes are sent to the UI thread.
 */
using Prinera.Client.Dpi;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views.Shared;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Metadata;

using Prinera.Utilities.Localization;
using Prinera.Utilities.UI;
using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Point = System.Windows.Point;
using Selection = Prinera.Client.ViewModel.Abstraction.UserInteractionEventArg.ActionCompleted;

using Prinera.Client.Commands;
using NotificationType = Prinera.Client.ViewModel.Abstraction.UserInteractionEventArg.ModelessNotificationType;
using Forms = System.Windows.Forms;

namespace Prinera.Client.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DpiAwareWindow
    {
        /// <summary>
        /// The overlay resolved by the latest modal or progress request. It is replaced on each
        /// such request and is null until the first one, which is why DoUserInteraction,
        /// OnMediaEditCompleted and OnMedaiUpdateResponseCompleted check it before use.
        /// </summary>
        private ModalControl _modalControl;
        /// <summary>
        /// Created the first time UserInteractionCommand is read, then reused by every button of
        /// every modal.
        /// </summary>
        private ICommand _userInteractionCommand;
        /// <summary>
        /// Callback for the current modal request. Each new modal request overwrites it, so a
        /// button press only reaches the latest requester. The TrimMediaProgressControl branch
        /// leaves it as it was.
        /// </summary>
        private Selection _userInteractionNotification;

        private void OnWindowSourceInitialized(object sender, EventArgs e)
        {
            // The interop handle is read when the window's source is initialized, because that is
            // the point where the window has a native handle. PositionScreen passes this handle to
            // Screen.FromHandle.
            var windowHandle = new WindowInteropHelper(this).Handle;
            MainWindowHandle = windowHandle;
        }

        public MainWindow(IMainViewModel viewModel)
        {
            InitializeComponent();

            // DataContext is set before anything else so that MainViewModelInstance can cast it
            // back in the event handlers below.
            DataContext = viewModel;
            if (viewModel is MainViewModel mainViewModel)
            {
                // When the overlay is cleared, this makes the main frame visible again, because
                // the two-button modal hides it. This hook exists only when the view model is the
                // concrete MainViewModel.
                mainViewModel.PropertyChanged +=  (sender, args) =>
                {
                    if (args.PropertyName == nameof(mainViewModel.ContentsOverlay))
                    {
                        if (mainViewModel.ContentsOverlay == null)
                        {
                            mainContainerFrame.Visibility = Visibility.Visible;
                        }
                    }
                };
            }

            viewModel.UserInterationEvent += ViewModel_UserInterationEvent;
            // These subscriptions go through the static MainViewModel.Current, not the view model
            // passed in, so Current must already be set when the window is constructed.
            MainViewModel.Current.MediaControllerInstance.MediaEditCompleted += OnMediaEditCompleted;
            MainViewModel.Current.MediaControllerInstance.MediaMetaDataServiceUpdateCompleted += OnMedaiUpdateResponseCompleted;
            windowLoadedCommand.Command = viewModel.WindowLoadedCommand;

            // Pressing the left button anywhere on the window starts a drag. DragMove needs the
            // left button to be down, and that is true inside this handler.
            MouseLeftButtonDown += (sender, args) => DragMove();
            Loaded += (sender, args) =>
            {
                // The as-cast makes source null when the window is not hosted in an HwndSource.
                // The ?. on the next line then leaves target null, and the render-mode change is
                // skipped.
                PresentationSource source = PresentationSource.FromVisual(this) as HwndSource;
                HwndTarget target = ((HwndSource) source)?.CompositionTarget;
                if (target != null)
                {
                    // Switches only this window's composition target to software rendering.
                    target.RenderMode = RenderMode.SoftwareOnly;
                }
                // Positioning waits for Loaded because PositionScreen subtracts ActualWidth and
                // ActualHeight, and both are zero before layout.
                PositionScreen();
            };
        }

        public static Window MainWindowInstance => Application.Current.MainWindow as Window;

        public static IntPtr MainWindowHandle { get; set; }

        /// <summary>
        /// Overload that positions the application's main window.
        /// </summary>
        public static void PositionScreen(int adjustX = 0, int adjustY = 0, int monitor=-1)
        {
            PositionScreen(Application.Current.MainWindow, adjustX, adjustY, monitor);
        }

        /// <summary>
        /// Places the window's bottom-right corner at the monitor's bottom-right location, then
        /// shifts it by adjustX and adjustY. A monitor of -1, or an index past the last monitor,
        /// picks the monitor that holds MainWindowHandle. Example: the location converts to (1920,
        /// 1040), the window is 400x300 and both adjusts are 0, so Left = 1520 and Top = 740.
        /// </summary>
        public static void PositionScreen(Window window, int adjustX = 0, int adjustY = 0, int monitor=-1)
        {
            // While the current media type is Screen, the window is not moved.
            if (MainViewModel.Current.MediaControllerInstance.CurrentMediaType == MediaType.Screen)
            {
                return;
            }

            if (monitor >= Forms.Screen.AllScreens.Length)
            {
                monitor = -1;
            }

            Forms.Screen mainWindowScreen = monitor == -1 ? Forms.Screen.FromHandle(MainWindowHandle) : Forms.Screen.AllScreens[monitor];

            var baseLocation = WindowHandler.GetScreenLocation(WindowLocation.BottomRight, mainWindowScreen);
            var location = new Point(baseLocation.X, baseLocation.Y);      //Bottom Right

            // WindowHandler gives device pixels, but Left and Top are in device-independent units.
            // Example: at 150% scaling, (2880, 1560) becomes (1920, 1040).
            location = RealPixelsToWpf(window, location);               //Adjust for Dpi
            // The cast to int truncates any fractional units left by the DPI conversion.
            baseLocation = new System.Drawing.Point((int) location.X, (int) location.Y);

            window.Left = baseLocation.X + adjustX - (int) window.ActualWidth;
            window.Top = baseLocation.Y + adjustY - (int) window.ActualHeight;
        }

        private IMainViewModel MainViewModelInstance
        {
            get { return (IMainViewModel) DataContext; }
        }

        /// <summary>
        /// Uses the window's TransformFromDevice, so the window must already be connected to a
        /// presentation source. A null window gives (0, 0).
        /// </summary>
        private static Point RealPixelsToWpf(Window window, Point point)
        {
            if (window != null)
            {
                var m = PresentationSource.FromVisual(window).CompositionTarget.TransformFromDevice;
                return m.Transform(point);
            }

            return new Point();
        }

        /// <summary>
        /// Handles each interaction type separately. The modal types throw ArgumentException with
        /// localized text if a timeout is set or there are too few actions. An unknown interaction
        /// type or notification kind throws ArgumentOutOfRangeException.
        /// </summary>
        private void ViewModel_UserInterationEvent(object sender, UserInteractionEventArg e)
        {
            switch (e.UserInteractionType)
            {
                case UserInteractionEventArg.InteractionType.ModelessInWindowPopup:
                    // Setting the flag to false first means that setting it to true below is a
                    // real change, even if a notification is already showing.
                    if (MainViewModelInstance.IsModelessNotificationShown)
                    {
                        MainViewModelInstance.IsModelessNotificationShown = false;
                    }

                    MainViewModelInstance.ModelessNotificationTitle = e.Title;
                    MainViewModelInstance.ModelessNotificationMessage = e.Message;
                    MainViewModelInstance.IsModelessNotificationShown = true;
                    switch (e.TypeOfModelessNotification)
                    {
                        case NotificationType.Information: 
                        case NotificationType.Warning:
                            // Information and Warning share one colour: green for Galrotia and
                            // Zenralia, light sky blue for every other partner.
                            var settings = new DeploymentSettings();
                            modelessNotifier.Background = (settings.Partner ==Contracts.Deployment.PartnerNames.Galrotia || settings.Partner ==Contracts.Deployment.PartnerNames.Zenralia) ? new SolidColorBrush(Color.FromRgb(6, 176, 37)) :  Brushes.LightSkyBlue;
                            break;
                        case NotificationType.Error : modelessNotifier.Background = Brushes.Tomato; break;
                        // Any other notification kind throws, but only after the title and message
                        // have been set and the notification shown.
                        default : throw new ArgumentOutOfRangeException();
                    }

                    // A timeout of zero or less keeps the notification up until something else
                    // clears it. Otherwise the timer stops itself on its first tick, so it hides
                    // the notification once.
                    if (e.AutoCloseTimeoutSecs > 0)
                    {
                        var dt = new DispatcherTimer();
                        // The seconds go through TimeSpan(h, m, s). Example: 5 gives five seconds,
                        // and 90 rolls over to 1:30.
                        dt.Interval = new TimeSpan(0,0,e.AutoCloseTimeoutSecs);
                        dt.Tick += (timersender, args) =>
                        {
                            var timer = timersender as DispatcherTimer;
                            if (timer != null)
                            {
                                timer.IsEnabled = false;
                                timer.Stop();
                            }

                            MainViewModelInstance.IsModelessNotificationShown = false;
                        };
                        dt.Start();
                    }

                    break;

                // Two-button confirmation. It needs at least two actions; any actions after the
                // second are ignored. Both buttons send their id through UserInteractionCommand.
                case UserInteractionEventArg.InteractionType.ModalControl:
                    if (e.AutoCloseTimeoutSecs > 0)
                    {
                        throw new ArgumentException(LocalizationManager.GetValue("F_MainWindowAutoCloseTimeoutText"));
                    }

                    MainViewModelInstance.IsModelessNotificationShown = false;
                    if ((e.Actions == null) || (e.Actions.Length < 2))
                    {
                        throw new ArgumentException(LocalizationManager.GetValue("F_MainWindowNeedTwoActionsForModalText"));
                    }

                    // Every modal branch sets the trim flags and DeleteUploadedMedia itself, so
                    // the control's mode depends only on the current request.
                    _modalControl = AppComposer.Resolve<ModalControl>();
                    _modalControl.ViewModel.IsMediaTrimStarted = false;
                    _modalControl.ViewModel.IsMediaTrimSelected = false;
                    _modalControl.ViewModel.IsMediaTrimNotSelected = true;
                    _modalControl.ViewModel.DeleteUploadedMedia = false;
                    _modalControl.ViewModel.MessageText = e.Message;
                    _modalControl.ViewModel.Button1Text = e.Actions[0].ActionText;
                    _modalControl.ViewModel.Button2Text = e.Actions[1].ActionText;
                    _modalControl.ViewModel.Button1Background = Brushes.LightCoral;
                    _modalControl.ViewModel.Button2Background = Brushes.LightGreen;
                    _modalControl.ViewModel.Button3Background = Brushes.LightCoral;
                    _modalControl.ViewModel.Button1ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.Button2ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.IsMediaTrimCancelButton = false;

                    // Wraps the caller's callback so that the main frame, hidden just below while
                    // the overlay shows, becomes visible again before the callback runs.
                    _userInteractionNotification = id =>
                    {
                        mainContainerFrame.Visibility = Visibility.Visible;
                        e.ActionDoneCallback(id);
                    };
                    mainContainerFrame.Visibility = Visibility.Hidden;
                    MainViewModel.Current.NavigateOverlayTo(_modalControl);
                    break;
                // Four-button delete choice, with only the fourth button green. Unlike the
                // two-button case, the main frame stays visible and the caller's callback is
                // stored unchanged.
                case UserInteractionEventArg.InteractionType.UploadedMediaDeleteOptions:
                    if (e.AutoCloseTimeoutSecs > 0)
                    {
                        throw new ArgumentException(LocalizationManager.GetValue("F_MainWindowAutoCloseTimeoutText"));
                    }

                    MainViewModelInstance.IsModelessNotificationShown = false;
                    if ((e.Actions == null) || (e.Actions.Length < 4))
                    {
                        throw new ArgumentException(LocalizationManager.GetValue("F_MainWindowNeedFourActionsForModalText"));
                    }

                    _modalControl = AppComposer.Resolve<ModalControl>();
                    _modalControl.ViewModel.IsMediaTrimStarted = false;
                    _modalControl.ViewModel.IsMediaTrimSelected = false;
                    _modalControl.ViewModel.IsMediaTrimNotSelected = false;
                    _modalControl.ViewModel.DeleteUploadedMedia = true;
                    _modalControl.ViewModel.MessageText = e.Message;
                    _modalControl.ViewModel.Button1Text = e.Actions[0].ActionText;
                    _modalControl.ViewModel.Button2Text = e.Actions[1].ActionText;
                    _modalControl.ViewModel.Button3Text = e.Actions[2].ActionText;
                    _modalControl.ViewModel.Button4Text = e.Actions[3].ActionText;
                    _modalControl.ViewModel.Button1Background = Brushes.LightCoral;
                    _modalControl.ViewModel.Button2Background = Brushes.LightCoral;
                    _modalControl.ViewModel.Button3Background = Brushes.LightCoral;
                    _modalControl.ViewModel.Button4Background = Brushes.LightGreen;
                    _modalControl.ViewModel.Button1ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.Button2ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.Button3ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.Button4ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.IsMediaTrimCancelButton = false;

                    _userInteractionNotification = e.ActionDoneCallback;
                    MainViewModel.Current.NavigateOverlayTo(_modalControl);
                    break;
                // Progress overlay with no buttons. It checks no timeout or actions and sets no
                // callback, and OnMediaEditCompleted hides it. IsMetaDataServiceInitiated is set
                // only while the library tab update is in progress; otherwise it keeps the value
                // the control already had.
                case UserInteractionEventArg.InteractionType.TrimMediaProgressControl:
                    _modalControl = AppComposer.Resolve<ModalControl>();
                    _modalControl.Visibility = Visibility.Visible;
                    if (MainViewModel.Current.MediaControllerInstance.IsLibraryTabUpdateProgress == true)
                    {
                        _modalControl.ViewModel.IsMetaDataServiceInitiated = true;
                    }
                    _modalControl.ViewModel.MessageText = e.Message;
                    _modalControl.ViewModel.IsMediaTrimStarted = true;
                    _modalControl.ViewModel.IsMediaTrimSelected = false;
                    _modalControl.ViewModel.IsMediaTrimNotSelected = false;
                    _modalControl.ViewModel.DeleteUploadedMedia = false;
                    MainViewModel.Current.NavigateOverlayTo(_modalControl);
                    break;

                // Three-button trim choice. The first two buttons are green and the third is
                // coral. This is the only branch that sets IsMediaTrimCancelButton to true.
                case UserInteractionEventArg.InteractionType.TrimMediaOptions:

                    if (e.AutoCloseTimeoutSecs > 0)
                    {
                        throw new ArgumentException(LocalizationManager.GetValue("F_MainWindowAutoCloseTimeoutText"));
                    }

                    MainViewModelInstance.IsModelessNotificationShown = false;
                    if ((e.Actions == null) || (e.Actions.Length < 3))
                    {
                        throw new ArgumentException(LocalizationManager.GetValue("F_MainWindowNeedThreeActionsForTrimMediaText"));
                    }

                    _modalControl = AppComposer.Resolve<ModalControl>();
                    _modalControl.ViewModel.IsMediaTrimStarted = false;
                    _modalControl.ViewModel.IsMediaTrimSelected = true;
                    _modalControl.ViewModel.IsMediaTrimNotSelected = false;
                    _modalControl.ViewModel.DeleteUploadedMedia = false;
                    _modalControl.ViewModel.MessageText = e.Message;
                    _modalControl.ViewModel.Button1Text = e.Actions[0].ActionText;
                    _modalControl.ViewModel.Button2Text = e.Actions[1].ActionText;
                    _modalControl.ViewModel.Button3Text = e.Actions[2].ActionText;
                    _modalControl.ViewModel.Button1Background = Brushes.LightGreen;
                    _modalControl.ViewModel.Button2Background = Brushes.LightGreen;
                    _modalControl.ViewModel.Button3Background = Brushes.LightCoral;
                    _modalControl.ViewModel.Button1ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.Button2ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.Button3ActionCommand = UserInteractionCommand;
                    _modalControl.ViewModel.IsMediaTrimCancelButton = true;

                    _userInteractionNotification = e.ActionDoneCallback;
                    MainViewModel.Current.NavigateOverlayTo(_modalControl);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The int parameter is the action id a button sends. The same command instance serves
        /// every modal.
        /// </summary>
        private ICommand UserInteractionCommand =>
            _userInteractionCommand ?? (_userInteractionCommand = new DelegateCommand<int>(DoUserInteraction, CanDoUserInteraction));

        /// <summary>
        /// Every action id is accepted, so the buttons are always enabled.
        /// </summary>
        private bool CanDoUserInteraction(int actionId)
        {
            return true;
        }

        /// <summary>
        /// Runs the current callback first, so the callback can change IsMediaTrimModalControl
        /// before it is read. The overlay is hidden only when that flag is false.
        /// </summary>
        private void DoUserInteraction(int actionId)
        {
            _userInteractionNotification?.Invoke(actionId);
            if (!MainViewModel.Current.IsMediaTrimModalControl)
            {
                if (_modalControl != null)
                {
                    _modalControl.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Media-controller events may arrive off the UI thread, so the visibility change goes
        /// through OnUIThread.
        /// </summary>
        private void OnMediaEditCompleted(object sender, EventArgs e)
        {
            if (_modalControl != null)
            {
                OnUIThread(() => _modalControl.Visibility = Visibility.Hidden);
            }
        }

        /// <summary>
        /// Clears the metadata flag that the TrimMediaProgressControl branch sets while the library
        /// tab update is running.
        /// </summary>
        private void OnMedaiUpdateResponseCompleted(object sender, EventArgs e)
        {
            if (_modalControl != null)
            {
                OnUIThread(() => _modalControl.ViewModel.IsMetaDataServiceInitiated = false);
            }
        }

        /// <summary>
        /// Runs the action directly on the dispatcher's thread. Otherwise Dispatcher.Invoke blocks
        /// the caller until the UI thread has run it.
        /// </summary>
        private void OnUIThread(Action action)
        {            
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }
    }
}
