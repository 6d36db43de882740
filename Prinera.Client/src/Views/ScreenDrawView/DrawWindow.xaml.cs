/*
 * Shows a borderless drawing surface stretched over one monitor, together with a floating text
 * editor whose content can be stamped onto the drawing as a bitmap. Unity injects the view model;
 * its setter sizes the window to the monitor and wires the view model's close, minimise and hide
 * events. The settings panel is created on Loaded and shared with the view model, and ShowTools,
 * HideTools and close requests show or hide both windows together. Dragging and resizing the text
 * editor share the delta field, and each subscribes to PreviewMouseMove on mouse down and
 * unsubscribes once a move arrives with the button released.
 */
namespace Prinera.Client.Views.ScreenDrawView
{
	#region #using Directives
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Windows.Shapes;
	using Microsoft.Practices.Unity;
	using Prinera.Client.ViewModel;
	using Prinera.Client.ViewModel.Base;
	using Prinera.Client.ViewModel.Abstraction;
	using Prinera.Utilities.DrawToolsLib;
	using Prinera.Utilities.UI;
	using Color = System.Windows.Media.Color;
	using ColorConverter = System.Windows.Media.ColorConverter;
	using Point = System.Windows.Point;
	using Rectangle = System.Drawing.Rectangle;
	using Clipboard = System.Windows.Clipboard;
	using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;
	using Forms = System.Windows.Forms;
	using System.Windows.Interop;
	using Prinera.Utilities.Localization;
	#endregion

	/// <summary>
	/// Interaction logic for DrawWindow.xaml
	/// </summary>
	[NavigationTargetView((int)ViewNavigationId.DrawTools, 0)]
	public partial class DrawWindow : Window
	{
		#region #properties
		private DrawViewModel _viewModel;
		private DrawSettingsWindow _screenDrawSettingsWindow;

		[Dependency]
		public DrawViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}

			set
			{
				_viewModel = value;
				this.DataContext = value;
				this.WindowStartupLocation = WindowStartupLocation.Manual;
				this.WindowState = WindowState.Normal;

				// Get All Screen Dimensions 
				this.screen = Forms.Screen.AllScreens[this.ViewModel.MonitorIndex];

				System.Drawing.Point location = WindowHandler.GetScreenLocation(WindowLocation.BottomRight, this.screen);
				System.Windows.Point pt = new System.Windows.Point(location.X, location.Y);
				pt = RealPixelsToWpf(Application.Current.MainWindow, pt);
				location = new System.Drawing.Point((int)pt.X, (int)pt.Y);
				this.Left = location.X - (int)this.Width - 10;
				this.Top = location.Y - (this.Height + (int)Application.Current.MainWindow.ActualHeight - 5);

				// The window covers the full bounds of the chosen monitor so that drawing can span
				// the whole screen; the bounds are in device pixels, turned into WPF units here.
				this.selectedBounds = this.screen.Bounds;
				pt = RealPixelsToWpf(Application.Current.MainWindow, new System.Windows.Point(this.selectedBounds.Left, this.selectedBounds.Top));
				System.Windows.Point size = RealPixelsToWpf(Application.Current.MainWindow, new System.Windows.Point(this.selectedBounds.Width, this.selectedBounds.Height));
				this.Top = pt.Y;
				this.Left = pt.X;
				this.Width = size.X;
				this.Height = size.Y;
				// Subscribed here, not in the constructor, because the handler needs the view
				// model and settings window.
				this.Closing += OnScreenDrawWindowClosing;

				this.ViewModel.OnDrawWindowCloseRequested += OnDrawWindowCloseRequested;
				// EnsureHandle creates the Win32 handle before the window is shown, so the view
				// model gets a valid handle right away.
				this.ViewModel.DrawToolContainerWindowHwnd = new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
				// CloseTools hides only the settings panel and leaves the drawings on screen;
				// MinimizeTools hides both windows.
				this.ViewModel.CloseTools += (object sender, System.EventArgs args) => HideTools(false);
				this.ViewModel.MinimizeTools += (object sender, System.EventArgs args) => HideTools(true);
			}
		}
		#endregion

		#region Fields
		private Rectangle selectedBounds;//wpf do not have an ability to collect multiple screen data, that's why we need to use screen's class to collect necessary data for multiple monitor supports.
		/// <summary>
		/// Shared by drag and resize: during a drag it is the grab offset inside the editor, during
		/// a resize the last cursor position on the canvas.
		/// </summary>
		private Point delta = new Point();
		private Forms.Screen screen;
		#endregion

		#region +ctor

		public DrawWindow()
		{
			this.InitializeComponent();
			this.InitTextEditor();

			// Centres the text editor; with a window 1280 wide and an editor 400 wide, Left is 640
			// - 200 = 440.
			this.Loaded += (s, e) => {
				Canvas.SetLeft(textEditor, this.Width / 2 - textEditor.Width / 2);
				Canvas.SetTop(textEditor, this.Height / 2 - textEditor.Height / 2);
			};
		}

		#endregion

		#region Events
		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
            // Owned by this window, so the panel stays above the drawing surface and closes with
            // it; created only here, so code that uses it before Loaded finds null.
            this._screenDrawSettingsWindow = new DrawSettingsWindow(this.ViewModel) { Owner = this };
			this.ViewModel.FreeHandDrawStartCommand.Execute(this);
		}

		private void OnScreenDrawWindowClosing(object sender, CancelEventArgs e)
		{
			// Lets clicks pass through once the surface goes away; the panel is closed and
			// released so it is not reused.
			this.ViewModel.ClickThrough = true;
			if (this._screenDrawSettingsWindow != null)
			{
				this._screenDrawSettingsWindow.Close();
				this._screenDrawSettingsWindow = null;
			}
		}

		private void OnWindowKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				this.ViewModel.FreeHandDrawStopCommand.Execute(this);
				this.ViewModel.InkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
			}
		}

		/// <summary>
		/// Runs the action directly on the window's thread, otherwise marshals it with a
		/// synchronous Dispatcher.Invoke, so the caller waits until it finishes.
		/// </summary>
		private void OnUIThread(System.Action action)
		{
			if (this.CheckAccess())
			{
				action.Invoke();
			}
			else
			{
				this.Dispatcher.Invoke(action);
			}
		}

		private void OnDrawWindowCloseRequested(object sender, EventArgs e)
		{
			// The request may come from another thread; the settings panel must already exist, or
			// this throws NullReferenceException.
			this.OnUIThread(() =>
			{
				this._screenDrawSettingsWindow.Hide();
				this.Hide();
			});
		}
		#endregion

		public void ShowTools()
		{
			this.OnUIThread(() =>
			{
                // Shows the surface before the owned panel, then restarts freehand drawing.
                this.Show();
				this._screenDrawSettingsWindow.Show();
				this.ViewModel.FreeHandDrawStartCommand.Execute(this);
			});
		}

		/// <summary>
		/// true hides the drawing surface and the panel; false hides only the panel. The panel is
		/// checked for null because this can run before Loaded or after closing.
		/// </summary>
		public void HideTools(bool hidedrawings)
		{
			if (hidedrawings)
			{
				this.Hide();
			}
			if (this._screenDrawSettingsWindow != null)
			{
				this._screenDrawSettingsWindow.Hide();
			}
		}

		private void InitTextEditor()
		{
			// Twenty fixed colours, each becoming two 16-by-16 swatches, one in the text-colour
			// grid and one in the background grid.
			var colors = new[] {
				"#F44336", "#E91E63", "#9C27B0", "#673AB7", "#3F51B5", "#2196F3", "#03A9F4", "#00BCD4", "#009688",
				"#4CAF50", "#8BC34A", "#CDDC39", "#FFEB3B", "#FFC107", "#FF9800", "#FF5722", "#795548", "#9E9E9E", "#000000", "#FFFFFF"
			}.Select(x => (Color)ColorConverter.ConvertFromString(x));
			foreach (var color in colors)
			{
				var rect = new System.Windows.Shapes.Rectangle { Fill = new SolidColorBrush(color), Margin = new Thickness(2), Stroke = Brushes.Black, StrokeThickness = 0.5, Width = 16, Height = 16 };
				// Each foreach iteration has its own color variable, so each swatch's handler
				// keeps its own colour.
				rect.MouseLeftButtonDown += (s, e) => this.OnTextColorChange(color);
				this.colorGrid.Children.Add(rect);

				rect = new System.Windows.Shapes.Rectangle { Fill = new SolidColorBrush(color), Margin = new Thickness(2), Stroke = Brushes.Black, StrokeThickness = 0.5, Width = 16, Height = 16 };
				rect.MouseLeftButtonDown += (s, e) => this.OnBgColorChange(color);
				this.colorGridBg.Children.Add(rect);
			}

			// Starts with a white background at the slider's current opacity.
			this.OnBgColorChange((Color)ColorConverter.ConvertFromString("#FFFFFF"));
		}

		private void StartTextEditorDrag(object sender, MouseButtonEventArgs e)
		{
			// Records where inside the editor it was grabbed, so it does not jump to the cursor.
			this.delta = Mouse.GetPosition(this.textEditor);

			// Subscribes on every press and relies on MoveTextEditor to unsubscribe after release.
			this.textEditorCanvas.PreviewMouseMove += this.MoveTextEditor;
		}

		private void MoveTextEditor(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Released)
			{
				this.textEditorCanvas.PreviewMouseMove -= this.MoveTextEditor;
			}
			else
			{
				Point cursorPos = Mouse.GetPosition(this.textEditorCanvas);

				// The editor's top-left follows the cursor minus the grab offset.
				Canvas.SetTop(this.textEditor, cursorPos.Y - this.delta.Y);
				Canvas.SetLeft(this.textEditor, cursorPos.X - this.delta.X);
			}
		}

		private void StartTextEditorResize(object sender, MouseButtonEventArgs e)
		{
			this.delta = Mouse.GetPosition(this.textEditorCanvas);

			this.textEditorCanvas.PreviewMouseMove += this.ResizeTextEditor;
		}

		private void ResizeTextEditor(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Released)
			{
				this.textEditorCanvas.PreviewMouseMove -= this.ResizeTextEditor;
			}
			else
			{
				Point cursorPos = Mouse.GetPosition(this.textEditorCanvas);

				// Grows by the cursor movement since the last event and never goes below 0; a
				// 300-wide editor with the cursor moved 20 right becomes 320.
				this.textEditor.Width = Math.Max(0, this.textEditor.Width + cursorPos.X - this.delta.X);
				this.textEditor.Height = Math.Max(0, this.textEditor.Height + cursorPos.Y - this.delta.Y);

				// Resetting delta makes each step add only the new movement, not the total since
				// the press.
				this.delta = cursorPos;
			}
		}

		private void OnBoldChange(object sender, RoutedEventArgs e)
		{
			// IsChecked.Value throws if a three-state toggle is indeterminate.
			bool isChecked = (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value;
			this.txtContent.FontWeight = isChecked ? FontWeights.Bold : FontWeights.Normal;
		}

		private void OnItalicsChange(object sender, RoutedEventArgs e)
		{
			bool isChecked = (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value;
			this.txtContent.FontStyle = isChecked ? FontStyles.Italic : FontStyles.Normal;
		}

		private void OnUnderlineChange(object sender, RoutedEventArgs e)
		{
			bool isChecked = (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value;
			if (!isChecked)
			{
				// Clear removes every decoration on the text, not only the underline.
				this.txtContent.TextDecorations.Clear();
			}
			else {
				this.txtContent.TextDecorations.Add(TextDecorations.Underline);
			}
		}

		private void OnTextColorChange(Color color)
		{
			this.txtContent.Foreground = new SolidColorBrush(color);
		}

		private void OnBgColorChange(Color color)
		{
			this.txtContent.Background = new SolidColorBrush(color);
			// Opacity is set on the new brush so the slider only fades the background, not the
			// text.
			this.txtContent.Background.Opacity = this.bgOpacitySlider.Value;
		}

		private void OnOpacityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Guards against running before txtContent or its background exist.
			if (this.txtContent != null && this.txtContent.Background != null)
			{
				this.txtContent.Background.Opacity = this.bgOpacitySlider.Value;
			}
		}

		private void OnAddText(object sender, RoutedEventArgs e)
		{
			// Rendering happens before the text is cleared, so the bitmap holds the typed content.
			this.RenderText();
			this.txtContent.Text = string.Empty;
		}

		private void RenderText()
		{
			// Draws the text box through a VisualBrush into a DrawingVisual at the origin,
			// rasterises it at 96 DPI at its truncated size, and passes the bitmap with the box's
			// top-left corner in window coordinates to the view model.
			var bounds = VisualTreeHelper.GetDescendantBounds(this.txtContent);
			var visual = new DrawingVisual();
			using (var context = visual.RenderOpen())
			{
				var brush = new VisualBrush(this.txtContent);

				context.DrawRectangle(brush, null, new Rect(new System.Windows.Point(), bounds.Size));
			}

			var bitmap = new RenderTargetBitmap((int) bounds.Width, (int) bounds.Height, 96, 96, System.Windows.Media.PixelFormats.Default);

			bitmap.Render(visual);

			this.ViewModel.AddTextImage(bitmap, this.txtContent.TransformToAncestor(this).Transform(new System.Windows.Point(0d, 0d)));
		}

		/// <summary>
		/// Same conversion as in the settings panel: device pixels divided by the DPI scale of the
		/// given window.
		/// </summary>
		private static System.Windows.Point RealPixelsToWpf(Window window, System.Windows.Point point)
		{
			PresentationSource source = PresentationSource.FromVisual(window);

			double dpiFactorX = source.CompositionTarget.TransformFromDevice.Transform(point).X;
			double dpiFactorY = source.CompositionTarget.TransformFromDevice.Transform(point).Y;

			return new System.Windows.Point(dpiFactorX, dpiFactorY);
		}
	}
}
