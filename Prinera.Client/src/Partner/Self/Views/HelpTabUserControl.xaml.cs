/*
 * Shows the help tab and is registered as its navigation target. Unity injects the view model
 * through the Dependency property, which stores it as the DataContext and subscribes to its error
 * requests. Clicked hyperlinks go to the system's default handler, and each error request opens a
 * modal fatal-error window.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;
using Prinera.Client.Partner.Self.ViewModel;
using Prinera.Client.Views.ErrorView;
using Prinera.Client.ViewModel.Base;
using Microsoft.Practices.Unity;
using Prinera.Contracts;
using System;

namespace Prinera.Client.Partner.Self.Views
{
    [NavigationTargetView((int)Client.Views.ViewNavigationId.HelpTabView)]
    public partial class HelpTabUserControl : UserControl
    {
        #region [ DI IPrineraHelpTabViewModel ]

        [Dependency]
        public IPrineraHelpTabViewModel TabViewModel
        {
            get { return (IPrineraHelpTabViewModel)DataContext; }
            set
            {
                // The DataContext is the view model's only storage, so the getter casts back
                // whatever is assigned here.
                DataContext = value;
                // Reassigning the view model leaves the previous subscription in place.
                TabViewModel.OnErrorWindowOpenRequested += ShowErrorWindow;
            }
        }
        #endregion
              
        public HelpTabUserControl()
        {
            InitializeComponent();
        }

        #region [ OnHyperlinkClicked ]
        
        private void OnHyperlinkClicked(object sender, RequestNavigateEventArgs e)
        {
            // The link opens in the system's default handler; marking the event handled keeps WPF
            // from navigating as well.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        #endregion

        #region [ ShowErrorWindow ]

        private void ShowErrorWindow(object sender, EventArgs e)
        {
            var window = AppComposer.Resolve<FatalErrorWindow>();
            // ShowDialog blocks this handler until the error window is closed.
            window.ShowDialog();
        }
        #endregion
    }
}
