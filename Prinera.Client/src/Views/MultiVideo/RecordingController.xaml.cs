/*
 * Code-behind that only loads this control's XAML.
 */
using System.Windows.Controls;

namespace Prinera.Client.Views.MultiVideo
{
  public partial class RecordingController : UserControl
  {
    public RecordingController()
    {
      InitializeComponent();
    }
  }
}
