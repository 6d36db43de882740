/*
 * Login window that shows a web login page in an embedded browser and passes the license cookie id
 * it finds to the view model. When the container injects the view model, the setter wires its
 * RequestUserLogin event and fires it once, which navigates to the login URI from settings if the
 * view model is valid. Each finished page load reads the cookieid and Email elements; the email
 * goes into settings, and a non-empty cookie id ends login through LoginComplete. Connectivity
 * changes rerun CheckInternetConnection, which loads either the login page or a localized offline
 * page.
 */
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Partner.Self.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Unity;
using Screen = Prinera.Client.Views.MainWindow;
using DebugWindow = Prinera.Client.Views.DebugView.ConnectionSettings;
using System.Windows.Forms;
using Prinera.Utilities.Networking;
using Prinera.Utilities.Localization;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;

namespace Prinera.Client.Partner.Self.Views
{
    [NavigationTargetView((int)Client.Views.ViewNavigationId.AuthenticationView)]
    public partial class AuthenticationView : Window
    {
        #region [ DI IPrineraAuthenticationViewModel ]

        /// <summary>
        /// The container sets this after construction; the getter reads DataContext, so it returns
        /// null until then.
        /// </summary>
        [Dependency]
        public IPrineraAuthenticationViewModel ViewModel
        {
            get { return (IPrineraAuthenticationViewModel)DataContext; }
            set
            {
                DataContext = value;
                // Subscribed after DataContext is assigned, so ViewModel here already refers to
                // the new value.
                ViewModel.RequestUserLogin += OnVmRequestUserLogin;
                // Direct call so login starts at once, without waiting for the view model to raise
                // the event.
                OnVmRequestUserLogin(null, EventArgs.Empty);
            }
        }
        #endregion

        #region [ Public Flags ]

        /// <summary>
        /// When true, no fallback to ISecurityManager happens if the page yields no cookie id; the
        /// constructor sets it to true.
        /// </summary>
        public bool DoNotUseBrowserCookie { get; set; }

        /// <summary>
        /// Filled from the page's cookieid element or, when the fallback is allowed, from
        /// ISecurityManager.
        /// </summary>
        public string LicenseCookieId { get; private set; }
        #endregion

        #region [ Ctor ]

        public AuthenticationView()
        {
            InitializeComponent();
            // Chooses the browser content right away, before the window is shown.
            CheckInternetConnection();
            ConnectionStatus.AvailabilityChanged += OnAvailabilityChanged;
            // Unsubscribes on close so the connection status event no longer calls into a closed
            // window.
            Closed += (s, args) => ConnectionStatus.AvailabilityChanged -= OnAvailabilityChanged;

            DoNotUseBrowserCookie = true;

            Loaded += (a, d) => Screen.PositionScreen(this);
        }

        /// <summary>
        /// Does nothing while the view model reports invalid; otherwise navigates to the login page
        /// and flags that the user must log in.
        /// </summary>
        private void OnVmRequestUserLogin(object sender, EventArgs e)
        {
            if (ViewModel.IsValid)
            {
                string targetUri = GetLoginPageUri();
                WebBrowser.Navigate(targetUri);
                ViewModel.AskUserToLogin = true;
            }
        }

        #endregion

        #region [ Event Handlers ]

        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Ctrl + Shift + D
            if (e.Key == Key.D
                && (Keyboard.Modifiers & ModifierKeys.Control) > 0
                && (Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                // The connection settings window is resolved through the container and shown as a
                // dialog.
                var window = AppComposer.Resolve<DebugWindow>();
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Reruns the check so the browser switches between the login page and the offline page.
        /// </summary>
        private void OnAvailabilityChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            CheckInternetConnection();
        }
        #endregion

        #region [ WireEvents ]

        private void WireEvents()
        {
            // Needs to set as soon as the window is loaded, because when this xaml is loaded dynamically the login window would be displayed on left top corner (0, 0)
            Loaded += (a, d) => Screen.PositionScreen(10, 10);
            WebBrowser.DocumentCompleted += WebBorwserLoadCompleted;
        }
        #endregion

        #region [ WebBorwserLoadCompleted ]

        /// <summary>
        /// Runs after each document the browser finishes loading, not only the first.
        /// </summary>
        private void WebBorwserLoadCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlDocument webDocument = WebBrowser.Document;

            // The placeholder text only feeds the length written to the log.
            string htmlBody = webDocument != null && webDocument.Body != null ? webDocument.Body.InnerHtml : "HtmlBody is null";

            AppComposer.Resolve<ILogger>().Log("WebBorwserLoadCompleted. HtmlDoc length:" + (htmlBody ?? string.Empty).Length);
            if (webDocument != null)
            {


                HtmlElement cookieTextbox = webDocument.GetElementById("cookieid");
                HtmlElement emailTextbox = webDocument.GetElementById("Email");


                if (cookieTextbox != null)
                {
                    // A found element replaces any earlier cookie id, even when its text is empty.
                    LicenseCookieId = cookieTextbox.InnerText;

                }
                else
                {
                    AppComposer.Resolve<ILogger>().Log("CookieId in div is null");
                }

                if (emailTextbox != null && !String.IsNullOrEmpty(emailTextbox.InnerText))
                {
                    // Only a non-empty email is stored, trimmed, under USER_EMAIL.
                    AppSettings.Instance["USER_EMAIL"] = emailTextbox.InnerText.Trim();
                }
                else
                {
                    AppComposer.Resolve<ILogger>().Log("User email innertext is null");
                }
            }
            else
            {
                AppComposer.Resolve<ILogger>().Log("Html document is null");
            }

            // Fallback: when DoNotUseBrowserCookie is false and the page gave no cookie id, the id
            // is taken from ISecurityManager.
            if (!DoNotUseBrowserCookie && String.IsNullOrEmpty(LicenseCookieId))
            {
                AppComposer.Resolve<ILogger>().Log("Getting license cookieId: securityManager.GetLicenseCookieId() ");
                ISecurityManager securityManager = AppComposer.Resolve<ISecurityManager>();
                LicenseCookieId = securityManager.GetLicenseCookieId();
            }


            // An empty id leaves login pending; the two flags below are set in either case.
            if (!String.IsNullOrEmpty(LicenseCookieId))
            {
                ViewModel.ShowMoreOptionsLink = false;
                ViewModel.LoginComplete(LicenseCookieId);
            }

            ViewModel.AskUserToLogin = true;
            ViewModel.ShowRefreshing = false;
        }
        #endregion

        #region [ CheckInternetConnection ]

        /// <summary>
        /// When online, load handling is hooked and the browser goes to the login URI; when
        /// offline, the handler is removed first so the offline text is never read as a login page.
        /// </summary>
        private void CheckInternetConnection()
        {
            if (ConnectionStatus.IsAvailable)
            {
                WireEvents();
                string targetUri = GetLoginPageUri();
                WebBrowser.Url = new Uri(targetUri);
                WebBrowser.IsWebBrowserContextMenuEnabled = false;
            }
            else
            {
                WebBrowser.DocumentCompleted -= WebBorwserLoadCompleted;
                WebBrowser.DocumentText = LocalizationManager.GetValue("S_NoInternetLoginPage");
            }
        }
        #endregion

        #region [ GetLoginPageUri ]

        private string GetLoginPageUri()
        {
            // Returned exactly as stored in the PRINERA_LOGIN_URI setting.
            var value = AppSettings.Instance.GetValue<string>("PRINERA_LOGIN_URI");
            return value;
        }

        #endregion

        #region [ UIElement_OnGotFocus ]

        private void UIElement_OnGotFocus(object sender, RoutedEventArgs e)
        {
            string defAddress = LocalizationManager.GetValue("S_LoginServerBaseAddressFallback");

            // Removes the fallback address text on focus so the user starts from an empty box;
            // every occurrence is removed, not only a leading one.
            PrineraServerAddress.Text = PrineraServerAddress.Text.Replace(defAddress, string.Empty);
        }
        #endregion

        #region [ PrineraServerAddress_OnLostFocus ]

        /// <summary>
        /// An empty box gets the fallback text back in grey italics and the view model keeps its
        /// previous address; any other text becomes ServerBaseAddress.
        /// </summary>
        private void PrineraServerAddress_OnLostFocus(object sender, RoutedEventArgs e)
        {
            string defAddress = LocalizationManager.GetValue("S_LoginServerBaseAddressFallback");

            if (String.IsNullOrEmpty(PrineraServerAddress.Text))
            {
                PrineraServerAddress.Text = defAddress;
                PrineraServerAddress.FontStyle = FontStyles.Italic;
                PrineraServerAddress.Foreground = new SolidColorBrush(Colors.DarkGray);
            }
            else
            {
                ViewModel.ServerBaseAddress = PrineraServerAddress.Text;
            }
        }
        #endregion
    }
}
