/*
 * A fixed-size, draggable window that moves itself near the bottom-right corner of its screen's
 * working area each time its size changes; a button handler minimizes it.
 */
using Prinera.Client.Dpi;
using System.Windows;
using System.Windows.Forms;
using WinFormsScreen = System.Windows.Forms.Screen;

namespace Prinera.WebcamController
{
  public partial class WebcamRecordingController : DpiAwareWindow
  {
    public WebcamRecordingController()
    {
      InitializeComponent();
      this.ResizeMode = ResizeMode.NoResize;

      this.MouseLeftButtonDown += ( sender, args ) => this.DragMove();
      this.SizeChanged += ( sender, args ) =>
      {
        //Adjust left and top properties
        var source = PresentationSource.FromVisual( this );
        double xScaleFactor = source.CompositionTarget.TransformToDevice.M11;
        double yScaleFactor = source.CompositionTarget.TransformToDevice.M22;

        var myHelper = new System.Windows.Interop.WindowInteropHelper( this );
        WinFormsScreen screen = WinFormsScreen.FromHandle( myHelper.Handle );

        // Working-area sizes are device pixels while Left and Top are WPF units, so the window
        // size is scaled up, subtracted with a 30-pixel margin, then scaled back: width 1920,
        // window 200 at scale 1.5 gives (1920 - 300 - 30) / 1.5 = 1060.
        this.Left = ( screen.WorkingArea.Width - this.ActualWidth * xScaleFactor - 30 ) / xScaleFactor;
        this.Top = ( screen.WorkingArea.Height - this.ActualHeight * yScaleFactor - 30 ) / yScaleFactor;
      };
    }

    private void OnMinimizeClicked( object sender, RoutedEventArgs e )
    {
      this.WindowState = WindowState.Minimized;
    }
  }
}
