/*
 * Code-behind for the recording options panel: one handler lets the user pick a single PowerPoint
 * file and writes its path into PresentaionTxt, and six show/hide handlers toggle
 * ShowAdvancedResolutions on Camera1, Camera2 or Camera3 of the data context.
 */
using System.Windows;
using System.Windows.Controls;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Prinera.Client.Views.MultiVideo
{
  public partial class RecordingOptions : UserControl
  {
    public RecordingOptions()
    {
      InitializeComponent();
    }

    private void OnBrowsePPT( object sender, RoutedEventArgs e )
    {
      OpenFileDialog dlg = new OpenFileDialog()
      {
        Filter = "Presentations (*.ppt, *.pptx)|*.ppt;*.pptx",
        Multiselect = false
      };

      // Only an OK result changes the text box; cancelling keeps the previous path.
      if ( dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK )
      {
        PresentaionTxt.Text = dlg.FileName;
      }
    }

    /// <summary>
    /// Each of these six handlers fixes a camera index and direction, so the XAML wires a separate
    /// handler per camera and action.
    /// </summary>
    private void ShowAdvanced1( object sender, RoutedEventArgs e )
    {
      ToggleAdvancedResolutionFor( 1, true );
    }
    private void ShowAdvanced2( object sender, RoutedEventArgs e )
    {
      ToggleAdvancedResolutionFor( 2, true );
    }
    private void ShowAdvanced3( object sender, RoutedEventArgs e )
    {
      ToggleAdvancedResolutionFor( 3, true );
    }
    private void HideAdvanced1( object sender, RoutedEventArgs e )
    {
      ToggleAdvancedResolutionFor( 1, false );
    }
    private void HideAdvanced2( object sender, RoutedEventArgs e )
    {
      ToggleAdvancedResolutionFor( 2, false );
    }
    private void HideAdvanced3( object sender, RoutedEventArgs e )
    {
      ToggleAdvancedResolutionFor( 3, false );
    }

    private void ToggleAdvancedResolutionFor( int index, bool show )
    {
      // Accessed through dynamic, so the Camera properties are resolved at run time; a data
      // context without them throws a RuntimeBinderException.
      dynamic dataContext = this.DataContext;
      dynamic viewModel = null;
      switch ( index )
      {
        case 1:
          viewModel = dataContext.Camera1;
          break;
        case 2:
          viewModel = dataContext.Camera2;
          break;
        case 3:
          viewModel = dataContext.Camera3;
          break;
      }
      // Index must be 1, 2 or 3; any other value leaves viewModel null and this assignment throws.
      viewModel.ShowAdvancedResolutions = show;
    }
  }
}
