/*
 * A view that starts a timed audio recording when loaded, moves the main window to the screen
 * origin, keeps it topmost and hides the close button; on unload it clears topmost and repositions
 * again.
 */
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.ViewModel.MultiVideo;
using Microsoft.Practices.Unity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Prinera.Client.Views.MediaRecordingView
{
  [NavigationTargetView((int)ViewNavigationId.AudioRecordingView)]
  public partial class AudioRecordingView : UserControl
  {
    public AudioRecordingView()
    {
      InitializeComponent();

      this.IsVisibleChanged += ( sender, args ) =>
      {
        if ( this.IsVisible )
        {
          // Queued at Background priority so the move runs after higher-priority dispatcher work
          // such as layout and rendering.
          Application.Current.Dispatcher.BeginInvoke(
            new Action( () => MainWindow.PositionScreen( 0, 0 ) ),
            DispatcherPriority.Background );
        }
      };

      this.Loaded += ( a, d ) =>
      {
        this.ViewModel.StartTimedRecording();
        // Unlike the screen-recording view, this first move happens synchronously, right after
        // recording starts.
        MainWindow.PositionScreen( 0, 0 );
        MainWindow.MainWindowInstance.Topmost = true;

        //Prevent the window from being closed while being recorded
        MainViewModel.Current.ShouldShowCloseButton = false;
      };
      this.Unloaded += ( a, d ) =>
      {
        // The main window may already be gone when the view unloads, so it is checked before use.
        if ( MainWindow.MainWindowInstance != null )
        {
          this.Dispatcher.BeginInvoke( new Action( () => MainWindow.PositionScreen( 0, 0 ) ),
            DispatcherPriority.Background );
          MainWindow.MainWindowInstance.Topmost = false;
        }
      };
    }

    /// <summary>
    /// Unity fills this property; storing the controller as DataContext gives the bindings and the
    /// Loaded handler the same object.
    /// </summary>
    [Dependency]
    public AudioRecordingController ViewModel
    {
      get { return ( AudioRecordingController ) this.DataContext; }
      set { this.DataContext = value; }
    }
  }
}
