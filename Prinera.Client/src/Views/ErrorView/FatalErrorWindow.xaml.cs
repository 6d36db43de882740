using System.Windows;
using Prinera.Client.ViewModel.Abstraction;

namespace Prinera.Client.Views.ErrorView
{
    /// <summary>
    /// Interaction logic for FatalErrorWindow.xaml
    /// </summary>
    public partial class FatalErrorWindow : Window
    {
        public FatalErrorWindow()
        {
            this.InitializeComponent();
        }

        [Dependency]
        public IFatalErrorViewModel ViewModel
        {
            get { return (IFatalErrorViewModel)this.DataContext; }
            set
            {
                this.DataContext = value;
                // The view model asks to close once the report has been sent.
                value.OnCloseRequested += (sender, args) => this.Close();
            }
        }
    }
}
