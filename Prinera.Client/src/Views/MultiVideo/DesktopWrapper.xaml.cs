/*
 * Code-behind that only loads this control's XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinera.Client.Views.MultiVideo
{
  public partial class DesktopWrapper : UserControl
  {
    public DesktopWrapper()
    {
      InitializeComponent();
    }
  }
}
