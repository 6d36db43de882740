namespace Prinera.Client.Partner.Ixnelix.ViewModel
{
    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Windows.Input;
    using Prinera.Client.Commands;
    using Prinera.Client.ViewModel.Base;
    using Prinera.Contracts.Interfaces.Authentication;
    using Prinera.Utilities.UI;

    /// <summary>
    /// View model
    /// </summary>
    public class IxnelixHelpViewModel : ViewModelBase, IIxnelixHelpViewModel
    {
        private string _applicationVersion;
        private string _username;
        private string _website;

        /// <summary>
        /// Event raised when the fatal error window should be opened.
        /// </summary>
        public event EventHandler<EventArgs> OnErrorWindowOpenRequested;


        /// <summary>
        /// Constructor
        /// </summary>
        public IxnelixHelpViewModel()
        {
            // The version is a hardcoded literal and is not read from the assembly.
            this.ApplicationVersion = "4.70.0.0";
			this.Username = Contracts.AppSettings.Instance.GetValue<string>("USER_EMAIL");
            this.Website = Contracts.AppSettings.Instance.GetValue<string>("IXNELIX_ENTRYURL");
        }

        /// <summary>
        /// The version of the application.
        /// </summary>
        public string ApplicationVersion
        {
            get
            {
                return _applicationVersion;
            }
            set
            {
                _applicationVersion = value;
                this.FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Username of the user that captured the recording being uploaded.
        /// </summary>
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
                this.FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Website the recording is uploaded to.
        /// </summary>
        public string Website
        {
            get
            {
                return _website;
            }
            set
            {
                _website = value;
                this.FirePropertyChangedEvent(MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Command to open the error report dialog.
        /// </summary>
        public ICommand ReportErrorCommnd
        {
            get
            {
	            // Each read builds a new command instance.
	            return new DelegateCommand(this.ReportError);
            }
        }

        /// <summary>
        /// Raise the OpenReportDialog Event.
        /// </summary>
        private void ReportError()
        {
            // Copies nothing: the event field is read twice, so the null check and the call can
            // see different handlers.
            MethodInvoker d = () => 
                {
                    //Invoking the event handlers
                    if (this.OnErrorWindowOpenRequested != null)
                    {
                        this.OnErrorWindowOpenRequested(this, new EventArgs());
                    }
                };
                // SafeInvoke is meant to run the delegate on the UI thread, which the view's
                // ShowDialog needs.
                UIAccessHelper.SafeInvoke(d);
        }
    }
}
