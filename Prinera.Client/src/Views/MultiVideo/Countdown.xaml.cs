/*
 * Shows a countdown window centred on the monitor that holds the main window, and supplies a
 * converter that turns a remaining count into a boolean. The window can only be placed after
 * Loaded, because centring needs its rendered ActualWidth and ActualHeight and a
 * PresentationSource for the DPI scale.
 */
namespace Prinera.Client.Views.MultiVideo
{
	using Prinera.Client.Dpi;
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;
	using Forms = System.Windows.Forms;

	/// <summary>
	/// Interaction logic for Countdown.xaml
	/// </summary>
	public partial class Countdown : DpiAwareWindow
	{
		public Countdown()
		{
			this.InitializeComponent();

			// Placement runs on Loaded, once the size is known and the window is attached to a
			// PresentationSource.
			this.Loaded += (object sender, RoutedEventArgs args) => this.PlaceWindow();
		}

		private void PlaceWindow()
		{
			var source = PresentationSource.FromVisual(this);

			// M11 and M22 of TransformToDevice are the horizontal and vertical scale from WPF
			// units to device pixels, for example 1.5 at 150% scaling.
			double dpiFactorX = source.CompositionTarget.TransformToDevice.M11;
			double dpiFactorY = source.CompositionTarget.TransformToDevice.M22;

			Forms.Screen screen = Forms.Screen.FromHandle(MainWindow.MainWindowHandle);
			// Screen bounds are in device pixels, so the window width is scaled up to pixels,
			// centred, and the result divided back into WPF units; with Left 0, Width 1920, scale
			// 1.5 and ActualWidth 200 this gives (0 + 960 - 150) / 1.5 = 540.
			Left = (screen.Bounds.Left + (double)screen.Bounds.Width / 2 - ActualWidth * dpiFactorX / 2) / dpiFactorX;
			Top = (screen.Bounds.Top + (double)screen.Bounds.Height / 2 - ActualHeight * dpiFactorY / 2) / dpiFactorY;
		}
	}

	public class CountdownCancelConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The input must be a boxed int, or the cast throws; 2 or more gives true, and 1, 0 or
			// negative counts give false.
			return (int)value > 1;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Ignores its input and always returns 0.
			return 0;
		}
	}
}
