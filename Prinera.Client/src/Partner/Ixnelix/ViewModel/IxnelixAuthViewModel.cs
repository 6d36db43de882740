using System;
using System.Reflection;
using IAuthenticateUser = Prinera.Contracts.Interfaces.Authentication.IAuthenticateUser;
using AuthenticationBlob = Prinera.Contracts.Interfaces.Authentication.AuthenticationBlob;

namespace Prinera.Client.Partner.Ixnelix.ViewModel
{
    using Prinera.Client.ViewModel.Base;
    using Prinera.Contracts.Interfaces;
    using Prinera.Utilities.Localization;
    using System.Windows;
    using System.Windows.Forms;
    using Prinera.Client.Commands;

    /// <summary>
    /// View model for web browser login window.
    /// </summary>
    public class IxnelixAuthViewModel : ViewModelBase, IIxnelixAuthViewModel
    {
        private readonly Action<AuthenticationBlob> _callback;
        private bool _askUserToLogin;
        private bool _showRefreshing;

        /// <summary>
        /// Constructor
        /// </summary>
        public IxnelixAuthViewModel(Action<AuthenticationBlob> callback)
        {
            _callback = callback;
            // Starts in the login prompt state until the page reports a configuration address.
            this.AskUserToLogin = true;
        }

        /// <summary>
        /// Authenticate a user
        /// </summary>
        /// <param name="url">
        /// Configuration URI read from the login page, without its scheme.
        /// </param>
        public void Authenticate(string url)
        {
            Contracts.AppSettings.Instance["IXNELIX_CONFIG_URL"] = "ixnelix-lc://"+url;
            IAuthenticateUser authenticator = AppComposer.Resolve<IAuthenticateUser>();
            // Runs synchronously on the caller's thread, which is the browser's completion
            // handler.
            var userIdentity = authenticator.Authenticate();
            // The callback receives whatever Authenticate returns, and no null check is made.
            _callback.Invoke(userIdentity);
        }

        /// <summary>
        /// Flag indicating if the user should be asked to login.
        /// </summary>
        public bool AskUserToLogin
        {
            get
            {
                return _askUserToLogin;
            }
            set
            {
                _askUserToLogin = value;
                this.FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Flag indicating if the spinner should be shown. 
        /// </summary>
        public bool ShowRefreshing
        {
            get
            {
                return _showRefreshing;
            }
            set
            {
                _showRefreshing = value;
                this.FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

    }

}
