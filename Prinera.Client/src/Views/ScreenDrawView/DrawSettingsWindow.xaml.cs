/*
 * Provides the floating settings panel for screen drawing, bound to the shared drawing view model,
 * where the user picks pen colour and thickness. On load it sits near the bottom-right corner of
 * the monitor chosen by MonitorIndex. Closing it only hides it and switches the canvas back to the
 * pointer tool. The view model's visibility event toggles it, and each toggle also starts or stops
 * freehand drawing.
 */
namespace Prinera.Client.Views.ScreenDrawView
{
	using Prinera.Client.ViewModel.Abstraction;
	using Prinera.Utilities.DrawToolsLib;
	using Prinera.Utilities.UI;
	using Prinera.Utilities.Localization;
	using Microsoft.Practices.Unity;
	using System;
	using System.Drawing;
	using System.Windows;
	using Forms = System.Windows.Forms;
	using System.Windows.Media;
	using System.ComponentModel;
	using System.Windows.Input;
	using Prinera.Client.ViewModel.Base;

	/// <summary>
	/// Interaction logic for DrawSettingsWindow.xaml
	/// </summary>
	public partial class DrawSettingsWindow : Window
	{
		#region +ctor
		public DrawSettingsWindow(IScreenDrawViewModel viewModel)
		{
			this.InitializeComponent();

			// Goes through the property setter so the visibility-changed handler is subscribed,
			// not just the DataContext set.
			this.ViewModel = viewModel;
			this.DataContext = this.ViewModel;
		}
		#endregion

		#region #properties
		private IScreenDrawViewModel _viewModel;
		[Dependency]
		public IScreenDrawViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}

			set
			{
				_viewModel = value;
				this.DataContext = value;
				// Subscribes on every assignment, so assigning the same view model twice makes
				// each visibility event toggle the window twice.
				this.ViewModel.OnDrawSettingsWindowVisibilityChanged += OnDrawSettingsWindowVisibilityChanged;
			}
		}

		public int ScreenNumber
		{
			get
			{
				// Falls back to index 0, the first entry of Screen.AllScreens, while no view model
				// is set.
				return this.ViewModel != null ? this.ViewModel.MonitorIndex : default(int);
			}
		}
		#endregion

		#region Events
		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			// Throws IndexOutOfRangeException if MonitorIndex is beyond the number of attached
			// monitors.
			Forms.Screen selectedScreen = Forms.Screen.AllScreens[this.ScreenNumber];
			System.Drawing.Point location = WindowHandler.GetScreenLocation(WindowLocation.BottomRight, selectedScreen);
			System.Windows.Point pt = new System.Windows.Point(location.X, location.Y);
			// The corner is in device pixels and is scaled into WPF units using the main window's
			// DPI.
			pt = RealPixelsToWpf(Application.Current.MainWindow, pt);
			location = new System.Drawing.Point((int) pt.X, (int) pt.Y);
			this.Left = location.X - (int) this.Width - 10;
			// Places the panel 10 units left of the corner and lifts it by its own height plus the
			// main window's ActualHeight, less 5.
			this.Top = location.Y - (this.Height + (int) Application.Current.MainWindow.ActualHeight - 5);
		}

		/// <summary>
		/// TransformFromDevice divides by the DPI scale; at 150% the device point (1920, 1080)
		/// becomes (1280, 720).
		/// </summary>
		private static System.Windows.Point RealPixelsToWpf(Window window, System.Windows.Point point)
		{
			PresentationSource source = PresentationSource.FromVisual(window);

			double dpiFactorX = source.CompositionTarget.TransformFromDevice.Transform(point).X;
			double dpiFactorY = source.CompositionTarget.TransformFromDevice.Transform(point).Y;

			return new System.Windows.Point(dpiFactorX, dpiFactorY);
		}

		private void ColorPicker(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Each colour button carries its colour as its Background, which must be a
			// SolidColorBrush or the cast throws.
			var solidColorBrush = (SolidColorBrush)((System.Windows.Controls.RadioButton)sender).Background;
			this.ViewModel.PenColor = solidColorBrush.Color;
		}

		private void OnWindowDragging(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
				this.DragMove();
		}

		private void OnThicknessChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (this.ViewModel == null)
				return;

			// The preview circle moves down as the size shrinks: margin = 10 - value / 3, so 9
			// gives 7 and 3 gives 9; exactly 5 gets 10 instead of the 8.33 the formula would give.
			if (brushSizeSlider.Value != 5)
			{
				var newMargin = 10.0 - Convert.ToDouble(brushSizeSlider.Value)/3;
				brushSizeEllipse.Margin = new Thickness(0, newMargin, 0, 0);
			}
			else
			{
				brushSizeEllipse.Margin = new Thickness(0, 10, 0, 0);
			}

			// PenSize keeps the fractional slider value, while BrushSize is rounded by
			// Convert.ToInt32 to the nearest even integer on ties, so 2.5 gives 2.
			this.ViewModel.PenSize = brushSizeSlider.Value;
			this.ViewModel.BrushSize = Convert.ToInt32(brushSizeSlider.Value);
		}

		private void OnWindowClosing(object sender, CancelEventArgs e)
		{
			// Closing is cancelled so the panel can be shown again; it is hidden instead and
			// clicks pass through to the desktop.
			e.Cancel = true;
			this.ViewModel.ClickThrough = true;
			// The pointer tool is found by parsing a localized string as a ToolType name, and
			// Enum.Parse throws if that string is not a member name.
			this.ViewModel.InkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
			this.Visibility = Visibility.Hidden;

		}

		private void OnWindowKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				this.ViewModel.FreeHandDrawStopCommand.Execute(null);
				this.ViewModel.InkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
			}
		}

		/// <summary>
		/// Toggles between Visible and Hidden; a Collapsed window is left unchanged.
		/// </summary>
		private void OnDrawSettingsWindowVisibilityChanged(object sender, EventArgs e)
		{
			if (this.Visibility == Visibility.Visible)
			{
				this.Visibility = Visibility.Hidden;
				this.ViewModel.FreeHandDrawStopCommand.Execute(null);
			}
			else if (this.Visibility == Visibility.Hidden)
			{
				this.Visibility = Visibility.Visible;
				this.ViewModel.FreeHandDrawStartCommand.Execute(null);
			}
		}
		#endregion
	}
}
