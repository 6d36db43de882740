/*
 * A window that fills the working area of the screen showing the main window once loaded, and
 * guards closing: while visible with a RecordVideosViewModel it may close only in Options mode,
 * running the cancel-recording command first.
 */
using Prinera.Client.Dpi;
using Prinera.Client.ViewModel.MultiVideo;
using System.Windows;
using System.Windows.Input;
using WinFormsScreen = System.Windows.Forms.Screen;

namespace Prinera.Client.Views.MultiVideo
{
  public partial class RecordAnyVideo : DpiAwareWindow
  {
    public RecordAnyVideo()
    {
      InitializeComponent();

      Loaded += ( sender, args ) => PlaceWindow();

      // Captured by the Closing handler so the cancel command runs only once; any later Closing
      // passes straight through.
      bool cancelHandled = false;
      Closing += ( sender, args ) =>
      {
        if ( !IsVisible )
          return;
        if ( cancelHandled )
          return;

        RecordVideosViewModel vm = DataContext as RecordVideosViewModel;
        if ( vm == null )
          return;

        if ( vm.RecordingMode == RecordVideosViewModel.Mode.Options )
        {
          cancelHandled = true;
          vm.CmdCancelRecording.Execute( null );
        }
        else
          args.Cancel = true;
      };

      // Alt+F4 arrives as Key.System with SystemKey F4; marking it handled stops it from being
      // processed further.
      this.KeyDown += ( sender, e ) =>
      {
        if ( e.Key == Key.System && e.SystemKey == Key.F4 )
        {
          e.Handled = true;
        }
      };
    }

    private void PlaceWindow()
    {
      var source = PresentationSource.FromVisual( this );
      double xScaleFactor = source.CompositionTarget.TransformToDevice.M11;
      double yScaleFactor = source.CompositionTarget.TransformToDevice.M22;

      WinFormsScreen screen = WinFormsScreen.FromHandle( MainWindow.MainWindowHandle );
      // Working-area values are device pixels, so each is divided by the DPI scale; a 1920-wide
      // area at scale 1.25 gives Width 1536.
      Left = screen.WorkingArea.Left / xScaleFactor;
      Top = screen.WorkingArea.Top / yScaleFactor;

      this.Width = screen.WorkingArea.Width / xScaleFactor;
      this.Height = screen.WorkingArea.Height / yScaleFactor;
    }
    private void OnMinimizeClicked( object sender, RoutedEventArgs e )
    {
      this.WindowState = WindowState.Minimized;
    }
  }
}
