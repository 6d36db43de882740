/*
 * A view that starts a timed screen recording when loaded, keeps the main window topmost at the
 * screen origin and hides the close button while recording; unloading clears topmost and queues
 * another reposition.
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
  [NavigationTargetView((int)ViewNavigationId.ScreenRecordingView)]
  public partial class MediaRecordingUserControl : UserControl
  {
    public MediaRecordingUserControl()
    {
      InitializeComponent();

      this.IsVisibleChanged += ( sender, args ) =>
      {
        if ( this.IsVisible )
        {
          // Background priority lets layout and rendering of the newly visible content finish
          // before the window is moved.
          Application.Current.Dispatcher.BeginInvoke(
            new Action( () => MainWindow.PositionScreen( 0, 0 ) ),
            DispatcherPriority.Background );
        }
      };

      this.Loaded += ( a, d ) =>
      {
        this.ViewModel.StartTimedRecording();
        // Deferred like the visibility handler, so the move happens after the loaded content has
        // been laid out.
        this.Dispatcher.BeginInvoke( new Action( () => MainWindow.PositionScreen( 0, 0 ) ),
          DispatcherPriority.Background );
        MainWindow.MainWindowInstance.Topmost = true;

        //Prevent the window from being closed while being recorded
        MainViewModel.Current.ShouldShowCloseButton = false;
      };
      this.Unloaded += ( a, d ) =>
      {
        // The main window may already be gone when this view unloads, so it is checked first.
        if ( MainWindow.MainWindowInstance != null )
        {
          this.Dispatcher.BeginInvoke( new Action( () => MainWindow.PositionScreen( 0, 0 ) ),
            DispatcherPriority.Background );
          MainWindow.MainWindowInstance.Topmost = false;
        }
      };
    }

    /// <summary>
    /// Unity sets this property; it lives in DataContext so the XAML bindings and the Loaded
    /// handler share the controller.
    /// </summary>
    [Dependency]
    public ScreenRecordingController ViewModel
    {
      get { return ( ScreenRecordingController ) this.DataContext; }
      set { this.DataContext = value; }
    }
  }
}
