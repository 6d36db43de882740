/*
 * Help tab view that takes its view model through Unity property injection, binds it as the
 * DataContext, and opens the fatal error window as a modal dialog whenever the view model requests
 * it.
 */
using System.Windows.Controls;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Partner.Ixnelix.ViewModel;
using Prinera.Client.Views;
using Prinera.Client.Views.ErrorView;
using Microsoft.Practices.Unity;

namespace Prinera.Client.Partner.Ixnelix.Views
{
    [NavigationTargetView((int)ViewNavigationId.HelpTabView, (int)ViewNavigationGroup.Ixnelix)]
    public partial class IxnelixHelpTab : UserControl
    {
        [Dependency]
        public IIxnelixHelpViewModel ViewModel
        {
            get
            {
                return this.DataContext as IIxnelixHelpViewModel;
            }
            set
            {
                this.DataContext = value;
                // Requires a non-null view model, since the handler is attached to the newly
                // assigned instance right after assignment.
                this.ViewModel.OnErrorWindowOpenRequested += (sender, args) => this.ShowErrorWindow();
            }
        }

        public IxnelixHelpTab()
        {
            this.InitializeComponent();
        }

        private void ShowErrorWindow()
        {
	        var fatalView = AppComposer.Resolve<FatalErrorWindow>();
	        fatalView.ShowDialog();
        }
    }
}
