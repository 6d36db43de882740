using System;
using System.Windows;
using System.Windows.Forms;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Partner.Ixnelix.ViewModel;
using Prinera.Client.Views;
using Prinera.Contracts.Interfaces;
using Prinera.Utilities.Networking;
using Microsoft.Practices.Unity;

namespace Prinera.Client.Partner.Ixnelix.Views
{
    [NavigationTargetView((int)ViewNavigationId.AuthenticationView, (int)ViewNavigationGroup.Ixnelix)]
    public partial class IxnelixAuthWindow : Window
    {
        /// <summary>
        /// The view model for this window.
        /// </summary>
        [Dependency]
        public IIxnelixAuthViewModel ViewModel
        {
            get
            {
                return (IIxnelixAuthViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #region Constructor

        public IxnelixAuthWindow()
        {
            this.InitializeComponent();
            // WireEvents also checks the connection, so the login page URL is set twice during
            // construction.
            this.WireEvents();
            this.CheckInternetConnection();
            // The static event keeps a reference to this window until the window unsubscribes
            // from it on close.
            ConnectionStatus.AvailabilityChanged += this.OnAvailabilityChanged;
            this.Closed += (s, args) => ConnectionStatus.AvailabilityChanged -= this.OnAvailabilityChanged;
        }


        /// <summary>
        /// Available network connected or disconnected.
        /// </summary>
        /// <param name="sender">Class that raised the event</param>
        /// <param name="e">EventArgs</param>
        private void OnAvailabilityChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            this.CheckInternetConnection();
        }

        #endregion

        #region Event Wireing

        private void WireEvents()
        {
            // Positions the main window once this window has loaded.
            this.Loaded += (a,d) => MainWindow.PositionScreen(10, 10, -1);
            this.WebBrowser.DocumentCompleted += this.WebBorwserLoadCompleted;
            this.CheckInternetConnection();
        }
        
        /// <summary>
        /// Called for each finished document, including the offline text page, which falls through
        /// to asking the user to log in.
        /// </summary>
        private void WebBorwserLoadCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Check if the login page allows login.
            var htmlDoc = WebBrowser.Document;
            // Only the length of the body is logged, never its content.
            var msg = htmlDoc != null && htmlDoc.Body != null ? (htmlDoc.Body.InnerHtml ?? string.Empty).Length.ToString() : "HtmlBody is null";
            AppComposer.Resolve<ILogger>().Log("WebBorwserLoadCompleted. HtmlDoc length:" + msg);
            if (htmlDoc != null)
            {
                // The login page shows it supports login by including an element with id
                // "configuri"; its text becomes the configuration address.
                var element = htmlDoc.GetElementById("configuri");
                if (element != null)
                {
                    // Enable logging in if login page is available.
                    var message = element.InnerText;
                    this.ViewModel.ShowRefreshing = true;
                    this.ViewModel.Authenticate(message);
                    return;
                }
            }
            // If null, login page is not available.
            this.ViewModel.AskUserToLogin = true;
            this.ViewModel.ShowRefreshing = false;
        }

        #endregion

        /// <summary>
        /// Loads the login page when online, and otherwise a localized offline page.
        /// </summary>
        private void CheckInternetConnection()
        {
            if (ConnectionStatus.IsAvailable)
            {
                var uri = this.GetLoginPageUri();
                // Throws if the IXNELIX_LOGIN_URL setting is missing or is not an absolute URI.
                this.WebBrowser.Url = new Uri(uri);
                this.WebBrowser.IsWebBrowserContextMenuEnabled = false;
            }
            else
            {
                this.WebBrowser.DocumentText = Prinera.Utilities.Localization.LocalizationManager.GetValue("S_NoInternetLoginPage");
            }
        }

        private string GetLoginPageUri()
        {
            return Contracts.AppSettings.Instance.GetValue<string>("IXNELIX_LOGIN_URL");
        }
    }
}
