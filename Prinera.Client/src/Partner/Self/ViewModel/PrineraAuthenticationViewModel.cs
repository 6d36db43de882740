/*
 * Drives a login screen whose server base address is read from app settings when the object is
 * built. Three commands switch between the login prompt and a "more options" panel: display opens
 * the panel, cancel closes it, and save cleans up the typed address, stores it, and, if it parses,
 * initialises the resolved IAuthenticateUser and raises RequestUserLogin. LoginComplete then
 * stores the returned cookie, runs Authenticate on a freshly resolved IAuthenticateUser and hands
 * the resulting blob to the callback given to the constructor. The visibility flags are set in
 * pairs, so that each step leaves one screen state showing.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Base;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.Utilities.Localization;

namespace Prinera.Client.Partner.Self.ViewModel
{
    public class PrineraAuthenticationViewModel : ViewModelBase, IPrineraAuthenticationViewModel
    {
        /// <summary>
        /// Invoked with no null check in LoginComplete, so it must be non-null by the time a login
        /// completes.
        /// </summary>
        private readonly Action<AuthenticationBlob> _callback;
        private ICommand _displayMoreOptionsCommand;
        private string _serverBaseAddress;
        private bool _askUserToLogin;
        private bool _showMoreOptions;
        private bool _showMoreOptionsLink;
        private ICommand _saveMoreOptionsCommand;
        private ICommand _cancelMoreOptionsCommand;
        private bool _showRefreshing;

        public PrineraAuthenticationViewModel(Action<AuthenticationBlob> callback)
        {
            _callback = callback;
            // Starting state: the login prompt and the "more options" link are shown, while the
            // options panel and the refreshing indicator are hidden.
            AskUserToLogin = true;
            ShowMoreOptions = false;
            ShowMoreOptionsLink = true;
            ShowRefreshing = false;

            ServerBaseAddress = AppSettings.Instance.GetValue<string>("PRINERA_SERVER_BASE_ADDRESS");
            // IsValidUri calls StartsWith on this value, so the stored setting must be non-null
            // here.
            IsValid = IsValidUri(ServerBaseAddress);
        }

        private bool CanDisplayMoreOptions()
        {
            return true;
        }

        /// <summary>
        /// Opening the panel hides the login prompt; CancelMoreOptions and SaveMoreOptions restore
        /// or replace that state.
        /// </summary>
        private void DisplayMoreOptions()
        {
            ShowMoreOptions = true;
            AskUserToLogin = false;
        }

        public ICommand DisplayMoreOptionsCommand
        {
            // Created on first read and cached, so bindings always get the same command instance.
            get { return _displayMoreOptionsCommand ?? (_displayMoreOptionsCommand = new DelegateCommand(DisplayMoreOptions, CanDisplayMoreOptions)); }
        }


        public ICommand SaveMoreOptionsCommand
        {
            get { return _saveMoreOptionsCommand ?? (_saveMoreOptionsCommand = new DelegateCommand(SaveMoreOptions, CanSaveMoreOptions)); }
        }

        private bool CanSaveMoreOptions()
        {
            return true;
        }

        private void SaveMoreOptions()
        {
            // If the box still holds only the localized fallback text, stripping it leaves an
            // empty string, and the default address below is used.
            var fallback = LocalizationManager.GetValue("S_LoginServerBaseAddressFallback");
            // remove fallback displayed to user
            ServerBaseAddress = ServerBaseAddress.Replace(fallback, string.Empty);

            //if user accidentally hit save without updating anything use the default address
            if (string.IsNullOrEmpty(ServerBaseAddress) || string.IsNullOrWhiteSpace(ServerBaseAddress))
            {
                ServerBaseAddress = "https://www.prinera.example";
            }

            //append http to the url
            if (!ServerBaseAddress.StartsWith("http"))
            {
                ServerBaseAddress = string.Format("http://{0}", ServerBaseAddress);
            }

            // Every path above leaves the address starting with "http", so IsValidUri takes its
            // absolute-URI branch here.
            IsValid = IsValidUri(ServerBaseAddress);

            // The address is saved even when it fails to parse.
            AppSettings.Instance["PRINERA_SERVER_BASE_ADDRESS"] = ServerBaseAddress;

            // A valid address shows the refreshing indicator and hides the prompt, while an
            // invalid one returns to the login prompt; either way the panel closes.
            ShowRefreshing = IsValid;
            AskUserToLogin = !IsValid;
            ShowMoreOptions = false;

            if (IsValid)
            {
                AppSettings.Instance["PRINERA_SERVER_BASE_ADDRESS"] = ServerBaseAddress.StartsWith("http")
                    ? ServerBaseAddress
                    : string.Format("http://{0}", ServerBaseAddress);

                // The new address is written to settings before the authenticator is resolved and
                // initialised, and the login request is raised only after Init returns and only if
                // there are subscribers.
                var authenticate = AppComposer.Resolve<IAuthenticateUser>();
                authenticate.Init();

                if (RequestUserLogin != null)
                {
                    RequestUserLogin(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Addresses starting with "http" must parse as absolute URIs; anything else is accepted if
        /// it parses as a relative URI, so for example "example.org" returns true.
        /// </summary>
        private bool IsValidUri(string serverBaseUri)
        {
            Uri result;
            // The prefix test reads the argument, while both TryCreate calls parse the
            // ServerBaseAddress property; every caller in this class passes that property, so the
            // two agree.
            return serverBaseUri.StartsWith("http") ? Uri.TryCreate(ServerBaseAddress, UriKind.Absolute, out result) : Uri.TryCreate(ServerBaseAddress, UriKind.Relative, out result);
        }

        public ICommand CancelMoreOptionsCommand
        {
            get { return _cancelMoreOptionsCommand ?? (_cancelMoreOptionsCommand = new DelegateCommand(CancelMoreOptions, CanCancelMoreOptions)); }
        }

        private bool CanCancelMoreOptions()
        {
            return true;
        }

        /// <summary>
        /// Closes the panel and brings back the prompt without saving the address or changing
        /// IsValid.
        /// </summary>
        private void CancelMoreOptions()
        {
            ShowMoreOptions = false;
            AskUserToLogin = true;
        }
        //===============================================================================================
        // Properties
        //===============================================================================================
        public string ServerBaseAddress
        {
            get { return _serverBaseAddress; }
            set
            {
                _serverBaseAddress = value;
                // Inside a setter, GetCurrentMethod().Name is the accessor name
                // "set_ServerBaseAddress", and FirePropertyChangedEvent receives that string as
                // is.
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Unlike the other properties, this one raises no change notification when assigned.
        /// </summary>
        public bool IsValid { get; set; }

        public bool AskUserToLogin
        {
            get { return _askUserToLogin; }
            set
            {
                _askUserToLogin = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool ShowMoreOptionsLink
        {
            get { return _showMoreOptionsLink; }
            set
            {
                _showMoreOptionsLink = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool ShowRefreshing
        {
            get { return _showRefreshing; }
            set
            {
                _showRefreshing = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Raised only from SaveMoreOptions, and only when the saved address parses.
        /// </summary>
        public event EventHandler RequestUserLogin;

        public bool ShowMoreOptions
        {
            get { return _showMoreOptions; }
            set
            {
                _showMoreOptions = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The cookie is written to settings before Authenticate runs, and whatever blob
        /// Authenticate returns is passed to the callback unchecked.
        /// </summary>
        public void LoginComplete(string cookie)
        {
            AppSettings.Instance["PRINERA_AUTH_COOKIE"] = cookie;

            var moduleAuthentication = AppComposer.Resolve<IAuthenticateUser>();
            var authenticate = moduleAuthentication.Authenticate();

            _callback(authenticate);
        }
    }
}
