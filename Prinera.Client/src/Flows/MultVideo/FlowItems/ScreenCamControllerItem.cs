/*
 * Runs the on-screen recording controller inside the main window. Activate builds the controller
 * view model from the session, resolves a draw window when the session has a screen recording,
 * wires the controller's events and starts device previews. The public StartRecording method stops
 * the previews, pins the main window topmost, attaches hover handlers that dim the window, starts
 * recording and sets _recordingStarted. DeActivate uses that flag and _unwire to undo only the
 * steps that ran, and Cleanup closes any draw window still open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.MultiVideo;
using Prinera.Client.Views;
using Prinera.Client.Views.MultiVideo;
using Prinera.Client.Views.ScreenDrawView;
using Microsoft.Practices.Unity;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Instrumentation;
using Prinera.Contracts.Metadata;
using Prinera.Client.ViewModel.MultiVideo.Devices;
using System.Linq;

namespace Prinera.Client.Flows.MultVideo.FlowItems
{
    public class ScreenCamControllerItem : IRecordingFlowItem<RecordingContext>
    {
        private UserControl _controller;
        private RecordingControllerViewModel _controllerCtx;
        private bool _recordingStarted;
        private DrawWindow _drawWindow;
        private Action _unwire;

        public ScreenCamControllerItem()
        {
            _controller = new RecordingController();
        }

        public RecordingContext RecordingContext { get; set; }

        public void Activate()
        {
            var screen = RecordingContext.Session.Recordings.FirstOrDefault(x => x.MediaType == MediaType.Screen);
            // Drawing is offered only when a screen recording exists; cancelling and pausing are
            // always allowed.
            _controllerCtx = new RecordingControllerViewModel(RecordingContext.Session)
            {
                CanCancel          = true,
                DisplayStatus      = true,
                AutoMinimize       = true,
                CanDraw            = screen != null,
                CanPause           = true
            };
            // The draw window is resolved for the first screen-capture recording's device; a
            // session without a screen recording has nothing to draw on and gets none.
            if (screen != null)
                _drawWindow            = AppComposer.Resolve(MainViewModel.Current.GetTargetView(ViewNavigationId.DrawTools), 
                                                             new ParameterOverrides{{"monitor", screen.Device}}) as DrawWindow;
            _controllerCtx.Cancelled   += (sender, args) => OnFlowItemCancelled();
            _controllerCtx.Saved       += (sender, args) =>
                                          {
                                              // The logged duration is truncated to whole seconds,
                                              // so 90.7 s is logged as 90. Streams is the number
                                              // of recordings and Slides is 0 here. The session
                                              // duration is stored before completion is raised, so
                                              // later flow items can read it.
                                              AppComposer.Resolve<IInstrumentation>().LogVideoUsage(new VideoUsage(){ Duration = (int)_controllerCtx.RecordingDuration.TotalSeconds, Slides = 0, Streams = RecordingContext.Session.Recordings.Count(), VideoType = MediaType.MultiVideo.ToString() });
                                              RecordingContext.Session.Duration = _controllerCtx.RecordingDuration;
                                              OnFlowItemCompleted();
                                          };
            // _drawWindow is null when the session has no screen recording, so this handler
            // depends on CanDraw being false in that case.
            _controllerCtx.OpenDraw    += (sender, args) => _drawWindow.ShowTools();
            _controllerCtx.Notify      += (sender, arg ) => MainViewModel.Current.ShowModalNotification(arg);
            // The original callback is wrapped so that the main window is repositioned once the
            // user answers, and then the original is called with the same id. Opacity is set to 1
            // first so the notification does not appear on a dimmed window.
            _controllerCtx.ConfirmCancel += (sender, arg) =>
            {
                var restoreMainWindow = arg.ActionDoneCallback;
                arg.ActionDoneCallback = id =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                                             new Action(() => MainWindow.PositionScreen(0, 0, -1)));
                        restoreMainWindow(id);
                    };
                Application.Current.MainWindow.Opacity = 1;
                MainViewModel.Current.ShowModalNotification(arg);
                Application.Current.Dispatcher.BeginInvoke(new Action(() => MainWindow.PositionScreen(0, 0, -1)), DispatcherPriority.Background);
            };
            _controller.DataContext    = _controllerCtx;
            // The controller replaces the main view, and while it is shown the window offers a
            // minimize button but no close button.
            MainViewModel.Current.NavigateTo(_controller);
            MainViewModel.Current.ShouldShowCloseButton    = false;
            MainViewModel.Current.ShouldShowMinimizeButton = true;
            _controllerCtx.StartPreviews();
        }

        public void DeActivate()
        {
            // StartRecording has already stopped the previews, so they are stopped here only if
            // recording never began.
            if (!_recordingStarted)
            {
                _controllerCtx.StopPreviews();
            }
            UnwireEvents();
            // Resets any dimming the hover handlers left at 0.6.
            MainViewModel.Current.RecordingOpacity = 1f;
            if(_drawWindow != null)
            {
                _drawWindow.HideTools(true);
                _drawWindow.Close();
                _drawWindow = null;
            }
        }

        public void Cleanup()
        {
            // Drops the controller view and closes the draw window if DeActivate has not already
            // done so.
            _controller = null;
            if (_drawWindow != null)
            {
                _drawWindow.Close();
                _drawWindow = null;
            }
        }

        public void StartRecording()
        {
            _recordingStarted = true;
            _controllerCtx.StopPreviews();
            SetupControllerWindow();
            // Show is queued at background priority rather than run inline, while the minimize
            // below is applied right after recording starts.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Application.Current.MainWindow.Show()));
            _controllerCtx.StartRecording();
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        private void SetupControllerWindow()
        {
            Application.Current.MainWindow.Topmost = true;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => MainWindow.PositionScreen(0, 0, -1)), DispatcherPriority.Background);
            WireEvents();
        }

        private void WireEvents()
        {
            // The handlers are kept as local delegates so that _unwire can remove exactly these
            // instances later. The window is fully opaque while the pointer is over it and drops
            // to 0.6 when the pointer leaves.
            var onMouseEnter = new MouseEventHandler((a,d) =>
            {
                MainViewModel.Current.RecordingOpacity = 1;
            });
            var onMouseLeave = new MouseEventHandler((a, d) =>
            {
                MainViewModel.Current.RecordingOpacity = 0.6f;
            });
            Application.Current.MainWindow.MouseEnter += onMouseEnter;
            Application.Current.MainWindow.MouseLeave += onMouseLeave;
            _unwire = () =>
            {
                Application.Current.MainWindow.MouseEnter -= onMouseEnter;
                Application.Current.MainWindow.MouseLeave -= onMouseLeave;
            };
        }

        private void UnwireEvents()
        {
            // If StartRecording was never called, no handlers were attached and this does nothing.
            if(_unwire != null)
            {
                _unwire();
            }
        }

        public event EventHandler FlowItemCompleted;

        private void OnFlowItemCompleted() => FlowItemCompleted?.Invoke(this, EventArgs.Empty);

        private void OnFlowItemCancelled() => FlowItemCancelled?.Invoke(this, EventArgs.Empty);

        public event EventHandler FlowItemCancelled;
    }
}
