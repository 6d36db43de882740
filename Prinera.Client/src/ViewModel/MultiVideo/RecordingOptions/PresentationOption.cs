/*
 * Tracks a PowerPoint presentation chosen for recording. On construction it checks whether
 * PowerPoint and VSTO are installed. Each change to the Presentation path revalidates the file
 * and, if the file is valid, renders a preview at the primary screen's size. RecordPresentation
 * can only become true when PowerPoint is installed, and turning it on fills in a missing preview.
 * Failures during validation or preview are logged through the resolved ILogger and are not thrown
 * to the caller.
 */
namespace Prinera.Client.ViewModel.MultiVideo.RecordingOptions
{
    using System;
    using System.Reflection;
    using global::System.Linq;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Prinera.Client.ViewModel.Abstraction;
    using Prinera.Client.ViewModel.Base;
    using global::Prinera.Contracts.Interfaces;
    using global::Prinera.Utilities;
    using global::Prinera.Utilities.OS;
    using global::Prinera.UI.Core.PowerPoint;

    public class PresentationOption : ViewModelBase
    {
        private string _presentation;
        private bool _isValidPresentation;
        private bool _recordPresentation;
        private BitmapSource _preview;
        private bool _isPowerPointInstalled;
        private bool _isVstoInstalled;
        private bool _isPreReqInstalled;

        public event EventHandler<UserInteractionEventArg> Notify;
        /// <summary>
        /// Copies Notify to a local first, so a handler removed between the null check and the call
        /// cannot cause a null invocation.
        /// </summary>
        protected void OnNotify(UserInteractionEventArg e)
        {
            var handler = Notify;
            if (handler != null) handler(this, e);
        }
        /// <summary>
        /// Install status must be refreshed before Presentation is set, because ValidatePpt checks
        /// IsPowerPointInstalled. Setting the empty path then marks the presentation invalid and
        /// skips the preview.
        /// </summary>
        public PresentationOption()
        {
            this.RefreshPowerPointStatus();
            this.Presentation = string.Empty;
        }

        public string Presentation
        {
            get
            {
                return this._presentation;
            }

            set
            {
                this._presentation = value;
                // Raises "Presentation" so bindings on the Presentation property name get notice
                // from this call.
                this.FirePropertyChangedEvent("Presentation");
                // ValidatePpt must run before UpdatePreview, because UpdatePreview renders only
                // when _isValidPresentation is already true for the new path.
                this.ValidatePpt();
                this.UpdatePreview();
            }
        }

        public bool IsValidPresentation
        {
            get
            {
                return this._isValidPresentation;
            }

            set
            {
                this._isValidPresentation = value;
                this.FirePropertyChangedEvent("IsValidPresentation");
            }
        }

        /// <summary>
        /// Asked of PresentationRecorder on every read and never announced through change
        /// notification, so a binding sees only the value at the time it reads.
        /// </summary>
        public bool CanRecordAnimations
        {
            get
            {
                return PresentationRecorder.CanRecordAnimations();
            }
        }

        public bool RecordPresentation
        {
            get
            {
                return this._recordPresentation;
            }

            set
            {
                // Asking for true without PowerPoint installed stores false, and the change event
                // still fires so a bound control shows the stored value.
                this._recordPresentation = value && (this.IsPowerPointInstalled);

                this.FirePropertyChangedEvent("RecordPresentation");

                // Turning this on produces a preview only when none exists yet and a path is set;
                // even then UpdatePreview does nothing unless the path passed validation.
                if (this._recordPresentation && this._preview == null && !string.IsNullOrEmpty(this.Presentation))
                {
                    this.UpdatePreview();
                }
            }
        }

        public BitmapSource Preview
        {
            get
            {
                return this._preview;
            }

            set
            {
                this._preview = value;
                this.FirePropertyChangedEvent("Preview");
            }
        }

        public bool IsPowerPointInstalled
        {
            get
            {
                return this._isPowerPointInstalled;
            }

            set
            {   
                this._isPowerPointInstalled = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsVstoInstalled
        {
            get
            {
                return this._isVstoInstalled;
            }
            
            set
            {
                this._isVstoInstalled = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsPreReqInstalled
        {
            get
            {
                return this._isPreReqInstalled;
            }
            set
            {
                this._isPreReqInstalled = value;
                this.FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns invalid early when PowerPoint is missing or the path is empty, so
        /// PresentationRecorder.CanRecord is not called in those cases.
        /// </summary>
        private void ValidatePpt()
        {
            if (!this.IsPowerPointInstalled)
            {
                this.IsValidPresentation = false;
                return;
            }

            if (string.IsNullOrEmpty(this._presentation))
            {
                this.IsValidPresentation = false;
                return;
            }

            try
            {
                // The extension is lowercased before comparing, so "Deck.PPTX" passes as ".pptx".
                // Short-circuiting means CanRecord runs only for an existing .ppt or .pptx file.
                this.IsValidPresentation = System.IO.File.Exists(this._presentation) &&
                (System.IO.Path.GetExtension(this._presentation).ToLower() == ".ppt" 
                || System.IO.Path.GetExtension(this._presentation).ToLower() == ".pptx")
                && PresentationRecorder.CanRecord(this.Presentation);
            }
            catch (Exception exc)
            {
                // Any exception from these checks is logged and treated as an invalid
                // presentation, not passed on to whoever set Presentation.
                AppComposer.Resolve<ILogger>().LogError("Exception when checking if ppt is valid", exc);
                this.IsValidPresentation = false;
            }
        }

        private void UpdatePreview()
        {
            if (this._isValidPresentation)
            {
                try
                {
                    // Requests the preview at the primary screen's width and height, truncated to
                    // int. If this fails, the error is only logged and Preview is not assigned.
                    this.Preview = PresentationRecorder.GetPreview(this.Presentation, (int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight);
                }
                catch (Exception exc)
                {
                    AppComposer.Resolve<ILogger>().LogError("Exception when showing preview", exc);
                }
            }
        }
        /// <summary>
        /// The same message variable takes each SoftwareManager out value in turn and is traced
        /// right after each call. IsPreReqInstalled is true only when both checks succeed.
        /// </summary>
        private void RefreshPowerPointStatus()
        {
            var message = string.Empty;

            this.IsPowerPointInstalled = SoftwareManager.IsPowerPointInstalled(out message);
            AppComposer.Resolve<ILogger>().Trace("PowerPoint Installer: Registry Message - " + message);

            this.IsVstoInstalled = SoftwareManager.IsVstoInstalled(out message);
            AppComposer.Resolve<ILogger>().Trace("PowerPoint Installer: VSTO Message - " + message);

            this.IsPreReqInstalled = IsPowerPointInstalled && IsVstoInstalled;
        }

    }
}
