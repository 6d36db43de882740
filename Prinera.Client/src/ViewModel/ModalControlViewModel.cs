/*
 * Holds the state a modal dialog binds to: up to four button commands with their captions and
 * brushes, a message, media trim and upload flags, and an edit progress percentage. On
 * construction it subscribes to the media controller's edit progress event on the current main
 * view model. Each event pushes the new percentage into EditProgressPct and raises a change for
 * EditProgressPctText. Commands, flags and progress raise property change notifications through
 * the base class, while the text and brush properties are plain auto-properties and raise none.
 */
using Prinera.Client.Commands;
using Prinera.Client.Flows;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Utilities.Localization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Prinera.Client.ViewModel
{
    public class ModalControlViewModel : ModelObject , IModalControlViewModel
    {
        private ICommand _button1Command;
        private ICommand _button2Command;
        private ICommand _button3Command;
        private ICommand _button4Command;

        private int _editProgressPct;

        private bool _isMediaTrimSelected;
        private bool _isMediaTrimStarted;
        private bool _isMediaTrimCancelButton;
        private bool _isMediaTrimNotSelected;

        private bool _isMetaDataServiceInitiated;
        private bool _isMediaUploaded;

        public ModalControlViewModel()
        {
            // Subscribes once per instance, so the handler runs for every progress event the
            // shared media controller raises while it holds this subscription.
            MainViewModel.Current.MediaControllerInstance.MediaEditProgressBar += OnEditPerentageChange;
        }

        public ICommand Button1ActionCommand
        {
            get { return _button1Command; }
            set
            {
                _button1Command = value;

               // The name passed is the accessor's own method name, set_Button1ActionCommand here,
               // not the bare property name; every setter in this class follows the same pattern.
               FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public ICommand Button2ActionCommand
        {
            get { return _button2Command; }
            set
            {
                _button2Command = value;

                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        public ICommand Button3ActionCommand
        {
            get { return _button3Command; }
            set
            {
                _button3Command = value;

                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        public ICommand Button4ActionCommand
        {
            get { return _button4Command; }
            set
            {
                _button4Command = value;

                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The text and brush properties below raise no change notification, so a value set after
        /// the view has bound is not announced by this class.
        /// </summary>
        public string MessageText { get; set; }
 
        public string Button1Text { get; set; }

        public string Button2Text { get; set; }

        public string Button3Text { get; set; }

        public string Button4Text { get; set; }

        public Brush Button1Background { get; set; }

        public Brush Button2Background { get; set; }

        public Brush Button3Background { get; set; }

        public Brush Button4Background { get; set; }

        public int EditProgressPct
        {
            get { return _editProgressPct; }
            set
            {
                _editProgressPct = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Derived from the stored percentage rather than a field of its own: it is empty while the
        /// media controller reports a library tab progress update, and otherwise it is the number
        /// followed by a localized suffix, so 42 gives "42" plus that suffix.
        /// </summary>
        public string EditProgressPctText
        {
            get
            {
                if (MainViewModel.Current.MediaControllerInstance.IsLibraryTabUpdateProgress)
                {
                    return string.Empty;
                }
                else
                {
                    return _editProgressPct + LocalizationManager.GetValue("S_ClientMediaMetadataUploadProgressPctText");
                }

            }
            // The assigned value is discarded; assigning anything only raises the change
            // notification so that bindings re-read the getter.
            set
            {
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsMediaTrimStarted
        {
            get { return _isMediaTrimStarted; }
            set
            {
                _isMediaTrimStarted = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        public bool IsMediaTrimSelected
        {
            get { return _isMediaTrimSelected; }
            set
            {
                _isMediaTrimSelected = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsMediaTrimNotSelected
        {
            get { return _isMediaTrimNotSelected; }
            set
            {
                _isMediaTrimNotSelected = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        public bool IsMediaTrimCancelButton
        {
            get { return _isMediaTrimCancelButton; }
            set
            {
                _isMediaTrimCancelButton = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsMetaDataServiceInitiated
        {
            get { return _isMetaDataServiceInitiated; }
            set
            {
                _isMetaDataServiceInitiated = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Backed by the _isMediaUploaded field even though the property name differs.
        /// </summary>
        public bool DeleteUploadedMedia
        {
            get { return _isMediaUploaded; }
            set
            {
                _isMediaUploaded = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        private void OnEditPerentageChange(object sender, MediaEditProgressChangedEventArgs editPercentageArgs)
        {
            // Null event data is ignored, which leaves the previous percentage displayed.
            if (editPercentageArgs != null)
            {
                // The percentage is set first, so the text getter, re-read after the next line's
                // notification, formats the new value.
                EditProgressPct = editPercentageArgs.EditPercentage;
                EditProgressPctText = editPercentageArgs.EditPercentage.ToString();
            }

        }
    }
}
