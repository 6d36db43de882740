/*
 * Holds a bindable server environment choice and offers a save command. Running the command
 * resolves the security manager, removes the application certificate and ends the process. The
 * environment value stays only in this object and raises a change notification each time it is
 * set.
 */
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.ClientServerShared;
using ClientServiceConnectionManager = Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.Contracts;
using C = Prinera.Contracts.Interfaces;
using System;
using System.Timers;
using System.Windows.Input;
using System.Reflection;
using Prinera.RemoteStorage;
using System.Windows;
using System.Windows.Threading;
using System.Security.Cryptography.X509Certificates;

namespace Prinera.Client.ViewModel
{
    /// <summary>
    /// Connection settings; saving removes the application certificate and exits the process.
    /// </summary>
    public class ConnectionSettingsViewModel : ModelObject, IConnectionSettingsViewModel
    {
        #region Private members

 


        private ICommand _saveCommand;
        /// <summary>
        /// Backs ServerEnvironment and holds the enum's default value until the setter runs.
        /// </summary>
        ClientServiceConnectionManager.ServerEnvironmentType _serverEnvironment;
        #endregion

        #region Constructors

    
        public ConnectionSettingsViewModel()
        {
        }


        #endregion Constructors


        public ICommand SaveCommand
        {
            get
            {
                // Created lazily on first read, so every binding shares one command instance.
                return _saveCommand ?? (_saveCommand = new DelegateCommand(SaveCommandAction, CanSaveCommand));
            }
        }

        private bool CanSaveCommand()
        {
            // The command can always execute, so saving is never disabled.
            return true;
        }

        /// <summary>
        /// Saving changes nothing but the certificate; the process exits at once with code -9, so
        /// ServerEnvironment is not saved here.
        /// </summary>
        private void SaveCommandAction()
        {
            var securityManager = AppComposer.Resolve<C.ISecurityManager>();
            securityManager.RemoveApplicationCertificate();
            // Exit is reached only after RemoveApplicationCertificate returns; if that call
            // throws, the process keeps running.
            Environment.Exit(-9);
        }

        public ClientServiceConnectionManager.ServerEnvironmentType ServerEnvironment
        {
            get { return _serverEnvironment; }
            // Inside the setter, GetCurrentMethod().Name yields "set_ServerEnvironment", and that
            // is the name passed to the notification.
            set { _serverEnvironment = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

       
    }
}
