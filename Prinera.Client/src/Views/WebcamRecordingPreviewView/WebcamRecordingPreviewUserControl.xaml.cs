/*
 * Hosts the webcam recording preview. On Loaded, the container's height is set from its width and
 * the view model's aspect ratio, and timed recording starts. The view model is injected through
 * the Unity [Dependency] property and becomes the DataContext. It receives the native handle of
 * the WinForms preview control and hides the preview when recording finishes.
 */
using System.Windows;
using System.Windows.Controls;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Microsoft.Practices.Unity;

namespace Prinera.Client.Views.WebcamRecordingPreviewView
{
    [NavigationTargetView(8, 0)]
    public partial class WebcamRecordingPreviewUserControl
    {
        public WebcamRecordingPreviewUserControl()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
                      {
                          if (ViewModel != null)
                          {
                              // Example: a width of 640 and a ratio of 1.6 give a height of 400.
                              // Without a view model, the fallback ratio of 1.33 gives 481.
                              CamContainer.Height = (int) (CamContainer.ActualWidth / ViewModel.AspectRatio);
                              ViewModel.StartTimedRecording();
                          }
                          else
                          {
                              CamContainer.Height = (int) (CamContainer.ActualWidth / 1.33f);
                          }
                      };
        }

        [Dependency]
        public IWebcamRecordingPreviewViewController ViewModel
        {
            get { return (IWebcamRecordingPreviewViewController) DataContext; }
            set
            {
                DataContext = value;
                // value is dereferenced here, so the setter needs a non-null view model. Each
                // assignment adds another OnRecordingFinished handler.
                value.OnRecordingFinished += (sender, e) =>
                                             {
                                                 WebcamPreview.Visible = false;
                                                 CamContainer.Visibility = Visibility.Hidden;
                                             };
                // ViewModel is read back through DataContext, so it is the value just assigned.
                // Reading Handle creates the WinForms control's native window if it does not exist
                // yet.
                ViewModel.SetPreviewControl(WebcamPreview.Handle);
            }
        }
    }
}
