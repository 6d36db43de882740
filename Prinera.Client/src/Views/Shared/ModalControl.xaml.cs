using System.Windows.Controls;
using Prinera.Client.ViewModel.Abstraction;

namespace Prinera.Client.Views.Shared
{
    /// <summary>
    /// Interaction logic for ModalControl.xaml
    /// </summary>
    public partial class ModalControl : UserControl
    {
        public ModalControl()
        {
            this.InitializeComponent();
            // MainWindow fills the view model after resolving this control, and most of its
            // properties raise no change, so the bindings read it once the overlay is shown.
            this.Loaded += (sender, args) => this.DataContext = this.ViewModel;
        }

        [Dependency]
        public IModalControlViewModel ViewModel { get; set; }
    }
}
