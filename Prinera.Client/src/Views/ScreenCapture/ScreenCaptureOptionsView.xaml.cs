/*
 * Code-behind that sets the injected view model as DataContext. The getter casts the DataContext
 * back, so it must implement IScreenCaptureOptionsViewModel.
 */
using System.Windows.Controls;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;

namespace Prinera.Client.Views.ScreenCapture
{
    /// <summary>
    /// Interaction logic for ScreenCaptureOptionsView.xaml
    /// </summary>
    [NavigationTargetView((int)ViewNavigationId.ScreenCaptureOptionsView)]
    public partial class ScreenCaptureOptionsView : UserControl
    {
        public ScreenCaptureOptionsView()
        {
            this.InitializeComponent();
        }

        [Dependency]
        public IScreenCaptureOptionsViewModel ViewModel
        {
            get { return (IScreenCaptureOptionsViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
