/*
 * Lets the user pick a screen area by dragging on a borderless, topmost, dimmed window laid over
 * one monitor. When the view loads, it builds that window over the monitor the view model names
 * and draws the drag as a red rectangle. On release it reports the start and end points to the
 * view model, in pixels relative to that monitor. The view model closes the window through
 * OnScreenAreaSelectWindowClose. Escape runs the view model's cancel command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Forms = System.Windows.Forms;

namespace Prinera.Client.Views.ScreenCapture
{
    /// <summary>
    /// Interaction logic for ScreenAreaCaptureView.xaml: while shown, a translucent window over the
    /// chosen monitor takes the area dragged on it.
    /// </summary>
    [NavigationTargetView((int)ViewNavigationId.ScreenAreaCaptureView)]
    public partial class ScreenAreaCaptureView : UserControl
    {
        /// <summary>
        /// The overlay window, built anew each time the view loads; null until the first load.
        /// </summary>
        private Window _selectWindow;

        public ScreenAreaCaptureView()
        {
            this.InitializeComponent();
            // The DPI transform needs the view to be attached to a presentation source, so the
            // overlay is built on Loaded and not in the constructor.
            this.Loaded += (sender, args) => this.ShowSelectWindow();
        }

        [Dependency]
        public IScreenAreaCaptureViewModel ViewModel
        {
            get { return (IScreenAreaCaptureViewModel)this.DataContext; }
            set
            {
                this.DataContext = value;
                // The null-conditional covers a close request that arrives before any overlay
                // window exists.
                value.OnScreenAreaSelectWindowClose += (sender, args) => this._selectWindow?.Close();
            }
        }

        /// <summary>
        /// The points handed to the view model are where the drag started and ended, in pixels of
        /// the monitor; a drag that ends off the monitor is an incomplete selection.
        /// </summary>
        private void ShowSelectWindow()
        {
            // Screen bounds are in device pixels, so the corners are converted to
            // device-independent units for the WPF window. For example, at 150% scaling a
            // 1920-pixel-wide monitor becomes a 1280-unit-wide window.
            var bounds = Forms.Screen.AllScreens[this.ViewModel.MonitorIndex].Bounds;
            var fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            var topLeft = fromDevice.Transform(new Point(bounds.Left, bounds.Top));
            var bottomRight = fromDevice.Transform(new Point(bounds.Right, bounds.Bottom));

            var area = new Rectangle { Stroke = Brushes.Red, StrokeThickness = 2 };
            var canvas = new Canvas { Background = new SolidColorBrush(Color.FromArgb(60, 0, 0, 0)), Cursor = Cursors.Cross };
            canvas.Children.Add(area);
            this._selectWindow = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Left = topLeft.X,
                Top = topLeft.Y,
                Width = bottomRight.X - topLeft.X,
                Height = bottomRight.Y - topLeft.Y,
                Content = canvas
            };

            // Captured by the handlers below; it keeps the press position between the down and up
            // events.
            var start = new Point();
            // Converts a canvas point back to device pixels relative to the monitor's top-left
            // corner. A point at that corner gives (0, 0) even on a secondary monitor whose bounds
            // do not start at zero.
            System.Drawing.Point ToMonitor(Point point)
            {
                var onScreen = canvas.PointToScreen(point);
                return new System.Drawing.Point((int)onScreen.X - bounds.Left, (int)onScreen.Y - bounds.Top);
            }
            canvas.MouseLeftButtonDown += (sender, args) =>
            {
                start = args.GetPosition(canvas);
                // Mouse capture keeps move and up events arriving when the pointer leaves the
                // canvas, and IsMouseCaptured then marks that a drag is in progress.
                canvas.CaptureMouse();
            };
            canvas.MouseMove += (sender, args) =>
            {
                if (!canvas.IsMouseCaptured) return;
                var point = args.GetPosition(canvas);
                Canvas.SetLeft(area, System.Math.Min(point.X, start.X));
                Canvas.SetTop(area, System.Math.Min(point.Y, start.Y));
                area.Width = System.Math.Abs(point.X - start.X);
                area.Height = System.Math.Abs(point.Y - start.Y);
            };
            canvas.MouseLeftButtonUp += (sender, args) =>
            {
                if (!canvas.IsMouseCaptured) return;
                canvas.ReleaseMouseCapture();
                var end = args.GetPosition(canvas);
                // Because of the capture, the release point can lie outside the canvas. That case
                // is flagged, not dropped, and both points are still passed on.
                var onMonitor = end.X >= 0 && end.Y >= 0 && end.X <= canvas.ActualWidth && end.Y <= canvas.ActualHeight;
                this.ViewModel.OnAreaSelectionCompleted(onMonitor, ToMonitor(start), ToMonitor(end));
            };
            this._selectWindow.KeyDown += (sender, args) =>
            {
                // Casts to the concrete view model to reach its cancel command, so any other
                // IScreenAreaCaptureViewModel implementation throws here.
                if (args.Key == Key.Escape)
                    ((ScreenAreaCaptureViewModel)this.ViewModel).CancelScreenAreaSelectionCommand.Execute(null);
            };
            this._selectWindow.Show();
        }
    }
}
