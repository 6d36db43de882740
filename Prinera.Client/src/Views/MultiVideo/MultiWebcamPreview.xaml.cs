/*
 * Code-behind for a user control that adds no logic beyond loading its XAML-defined content.
 */
using Prinera.Client.Dpi;
using Prinera.Client.ViewModel.MultiVideo;
using Prinera.WebcamController;
using System.Windows.Controls;

namespace Prinera.Client.Views.MultiVideo
{
  public partial class MultiWebcamPreview : UserControl
  {
    public MultiWebcamPreview()
    {
      InitializeComponent();
    }
  }
}
