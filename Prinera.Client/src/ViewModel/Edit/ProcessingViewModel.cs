/*
 * Bindable state for a progress display: a busy flag, an indeterminate-mode flag, an integer
 * progress value and an info text, each setter raising PropertyChanged with the property's name.
 */
using Prinera.Client.ViewModel.Base;

namespace Prinera.Client.ViewModel.Edit
{
    public class ProcessingViewModel : ViewModelBase
    {
        private bool _isProcessing;
        private bool _isIndeterminate;
        private int _progress;
        private string _info;

        public bool IsProcessing
        {
            get
            {
                return _isProcessing;
            }
            set
            {
                _isProcessing = value;
                FirePropertyChangedEvent("IsProcessing");
            }
        }

        public bool IsIndeterminate
        {
            get
            {
                return _isIndeterminate;
            }
            set
            {
                _isIndeterminate = value;
                FirePropertyChangedEvent("IsIndeterminate");
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // The value is stored as given, with no clamping to a range and no check whether
                // it actually changed.
                _progress = value;
                FirePropertyChangedEvent("Progress");
            }
        }


        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value;
                FirePropertyChangedEvent("Info");
            }
        }

    }
}
