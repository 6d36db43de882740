/*
 * Holds the state of a fatal-error dialog and sends error reports to the diagnostics web service.
 * The constructor runs Initialize. Initialize briefly shuts down the logger and releases the AVS
 * log handle so the product log can be read into LogDetails. It then chooses which panels and
 * buttons show and prefills the e-mail and description. The partner value read there is kept in
 * _partner and later steers the ErrorDetails and CrashDump setters. SendReportCommand runs
 * SendReport, which checks the e-mail, gathers log data the same way, posts an optional crash
 * report and a log report, and then raises OnCloseRequested.
 */
using Prinera.Client.Commands;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.ClientServerShared.ClientDiagnosticService;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Logger;
using Prinera.Utilities.Localization;
using Prinera.Utilities.WebService;
using System;
using System.Reflection;
using System.Windows.Input;

namespace Prinera.Client.ViewModel
{
    public class FatalErrorViewModel : ModelObject, IFatalErrorViewModel
    {
        #region Private members
        private string _errorDetails;

        private string _logDetails;
        private string _userDescription;
        private string _userEmail;
        private bool _emailValidationError;
        /// <summary>
        /// Starts false, so ShowCrashReport only follows this flag once CrashDump is assigned.
        /// </summary>
        private bool _crashDump = false;
        private bool _isDescriptionTabSelected;


        private ICommand _sendReportCommand;
        private Exception _exception;

        private bool _showDescription;
        private bool _showCrashReport;
        private bool _showLogs;

        /// <summary>
        /// Filled once in Initialize and compared against fixed partner strings there and in the
        /// ErrorDetails and CrashDump setters, so it must be set before either setter runs; the
        /// constructor guarantees this for any outside assignment.
        /// </summary>
        private string _partner;
        private bool _showSendButton;
        private bool _isLogsTabSelected;

        /// <summary>
        /// Raised by CloseRequested, only after a send finishes without a WebException.
        /// </summary>
        public event EventHandler<EventArgs> OnCloseRequested;

        /// <summary>
        /// Raised when a send is attempted with an empty e-mail; nothing is sent in that case.
        /// </summary>
        public event EventHandler<EventArgs> OnValidationFailed;

        private ICommand _cmdCopy;
        private bool _showCopyButton;

        #endregion Private members

        #region Constructors

        public FatalErrorViewModel()
        {
            Initialize();
        }

        #endregion Constructors

        public string ErrorDetails
        {
            get { return _errorDetails; }
            set
            {
                _errorDetails = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);

                // For the two listed partners, each assignment prepends the new text and a line
                // break to the current LogDetails. For example, details "E" over log "L" give "E",
                // newline, "L". Assigning twice prepends twice, and the log read in Initialize
                // stays at the bottom.
                if (_partner == "Ixnelix" || _partner == "Zenralia")
                {
                    LogDetails = _errorDetails + Environment.NewLine + LogDetails;
                }
            }
        }

        public bool CrashDump
        {
            get { return _crashDump; }
            set
            {
                _crashDump = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);

                // Runs for every partner except "Ixnelix"; the second test adds nothing because
                // "Zenralia" already differs from "Ixnelix".
                if (_partner != "Ixnelix" || _partner == "Zenralia")
                {
                    // ShowCrashReport mirrors the new value, so setting CrashDump to true reveals
                    // the crash-report panel that Initialize hid.
                    ShowCrashReport = _crashDump;
                }
            }
        }
        /// <summary>
        /// When non-null at send time, SendReport also builds and posts a crash report from it;
        /// when null, only the log report is sent.
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
            set
            {
                _exception = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string LogDetails
        {
            get { return _logDetails; }
            set { _logDetails = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public bool EmailValidationError
        {
            get { return _emailValidationError; }
            set { _emailValidationError = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public bool IsDescriptionTabSelected
        {
            get { return _isDescriptionTabSelected; }
            set { _isDescriptionTabSelected = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public bool IsLogsTabSelected
        {
            get { return _isLogsTabSelected; }
            set { _isLogsTabSelected = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public string UserEmail
        {
            get { return _userEmail; }
            set { _userEmail = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public string UserDescription
        {
            get { return _userDescription; }
            set { _userDescription = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        public bool ShowDescription
        {
            get { return _showDescription; }
            set
            {
                _showDescription = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool ShowCrashReport
        {
            get { return _showCrashReport; }
            set
            {
                _showCrashReport = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool ShowLogs
        {
            get { return _showLogs; }
            set
            {
                _showLogs = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool ShowSendButton
        {
            get { return _showSendButton; }
            set
            {
                _showSendButton = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool ShowCopyButton
        {
            get { return _showCopyButton; }
            set
            {
                _showCopyButton = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public ICommand SendReportCommand
        {
            get
            {
                // Created on first read and then reused. CanSendReport always returns true, so the
                // command is always enabled and the e-mail check happens inside SendReport
                // instead.
                return _sendReportCommand ?? (_sendReportCommand = new DelegateCommand(SendReport, CanSendReport));
            }
        }

        private bool CanSendReport()
        {
            return true;
        }

        private void SendReport()
        {

            try
            {
                // A null or empty e-mail stops the send before anything is touched. The
                // description tab is selected, the error flag is raised and OnValidationFailed
                // fires.
                if (string.IsNullOrEmpty(UserEmail))
                {
                    IsDescriptionTabSelected = true;
                    EmailValidationError = true;
                    ValidationFailed();
                    return;
                }

                var logger = AppComposer.Resolve<ILogger>();

                // this needs to occur to unlock the logs directory so it can be send to server. Relaunching the logger resets everything.
                logger.UnInitialize();
                // The steps here run in the same order as in Initialize: logger stopped, AVS
                // handle released, log data read, logger restarted.
                MainViewModel.Current.MediaControllerInstance.ReleaseAVSLogFileHandle();

                LogReportData logReportData;
                logReportData = DiagnosticServiceHelper.GetLogReportData(AppComposer.Resolve<IDiagnosticLogger>());

                // The logger is restarted right after the log data is collected, so it stays
                // stopped only for the read.
                logger.Initialize(AppSettings.Instance.UserWorkingDirectory);

                ISecurityManager securityManager = AppComposer.Resolve<ISecurityManager>();   
                IClientDiagnosticServiceProxyREST svc = WebServiceProxyHelper.GetClientDiagnosticsServiceProxy();     
                // One new IssueId is set on the proxy before either report, so both reports from
                // this call go through the same proxy carrying the same id.
                svc.IssueId = Guid.NewGuid();



                if (Exception != null)
                {
                    //CrashReport
                    var crashReportData = DiagnosticServiceHelper.GetCrashReportData(Exception);
                    crashReportData.UserEmail = UserEmail;
                    crashReportData.UserDescription = UserDescription;
                    // Each report gets its own token from PrepareAuthorizationToken, requested
                    // just before that report is sent.
                    crashReportData.AuthorizationToken = securityManager.PrepareAuthorizationToken();
                    svc.SendCrashReport(crashReportData);
                }

                //SendLogReport
                logReportData.AuthorizationToken = securityManager.PrepareAuthorizationToken();
                logReportData.UserEmail = UserEmail;
                logReportData.UserDescription = UserDescription;
                svc.SendProductLog(logReportData);

                // Close is requested only after both sends return. A WebException from either send
                // skips the rest, including this call, and leaves the dialog open. If the crash
                // report fails, the log report is not sent. Other exception types are not caught
                // here.
                CloseRequested();

            }
            catch (System.Net.WebException)
            {
            }
        }



        /// <summary>
        /// Assigned once in Initialize, where it copies LogDetails to the clipboard.
        /// </summary>
        public ICommand CmdCopy
        {
            get { return _cmdCopy; }
            set { _cmdCopy = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }


        private void CloseRequested()
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // check and call cannot cause a null invocation. ValidationFailed below uses the same
            // pattern.
            EventHandler<EventArgs> eventHandler = OnCloseRequested;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        private void ValidationFailed()
        {
            EventHandler<EventArgs> eventHandler = OnValidationFailed;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        void Initialize()
        {


            // Resolved before the main logger is stopped; it is used further down to read the
            // product log.
            var diagnosticLogger = AppComposer.Resolve<IDiagnosticLogger>();

            // need to uninitialize the logger before getting the logs, otherwise it is locked.
            AppComposer.Resolve<ILogger>().UnInitialize();

            _partner = AppComposer.Resolve<IInformation>().ExtensionInfo().Partner;

            CmdCopy = new DelegateCommand(() =>
            {
                // The lambda reads LogDetails when the command runs, so text later prepended by
                // ErrorDetails is included in the copy.
                ClipboardHelper.SetText(this.LogDetails);
            });


            // Both branches set the same flags: crash report, description, logs panel and Send
            // button hidden, Copy button shown, and the logs tab selected.
            if (_partner == "Prinera")
            {
                ShowCrashReport = false;
                ShowDescription = false;
                ShowLogs = false;
                ShowSendButton = false;
                ShowCopyButton = true;
                IsLogsTabSelected = true;
            }
            else
            {
                ShowCrashReport = false;
                ShowDescription = false;
                ShowLogs = false;
                ShowSendButton = false;
                ShowCopyButton = true;
                IsLogsTabSelected = true;
            }

            // release the handle on the AVS log file
            MainViewModel.Current.MediaControllerInstance.ReleaseAVSLogFileHandle();

            // Read while the logger is uninitialized, and the logger is restarted right after, so
            // the file is not held during the read.
            LogDetails = diagnosticLogger.GetProductLog();
            AppComposer.Resolve<ILogger>().Initialize(AppSettings.Instance.UserWorkingDirectory);

            // Prefilled from the stored setting; an empty value makes the next send fail
            // validation.
            UserEmail = AppSettings.Instance.GetValue<string>("USER_EMAIL");

            // The description starts as localized text, which is sent as is unless the user
            // replaces it.
            UserDescription = LocalizationManager.GetValue("S_ErrorDescription");
            EmailValidationError = false;
        }
    }
}
