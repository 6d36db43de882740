using System.Collections.Generic;
using Prinera.Client.Model;
using Prinera.Client.ViewModel.Base;

namespace Prinera.Client.ViewModel
{
    //This Holds the Channel Information
    public class ChannelData : ViewModelBase
    {
        /// <summary>
        /// Set by callers; not derived from Channels, so the two can disagree unless both are
        /// updated.
        /// </summary>
        private bool _hasChannels = false;
        private bool _isLoading = false;
        private List<Channel> _channels = null;

        //True when channels are available
        //False otherwise
        public bool HasChannels
        {
            get { return _hasChannels; }
            set
            {
                _hasChannels = value;
                // Each setter raises change notification on every assignment, even when the value
                // is the same.
                FirePropertyChangedEvent("HasChannels");
            }
        }

        //True when operations are loading
        //false when they are not
        public bool IsLoading
        {
            get{return _isLoading;}
            set
            {
                _isLoading = value;
                FirePropertyChangedEvent("IsLoading");
            }
        }
        //Holds the Channel Information
        //Null when the channel information isn't loaded
        public List<Channel> Channels
        {
            get { return _channels; }
            set
            {
                // Replacing the list raises change notification; changes made inside the existing
                // list do not.
                _channels = value;
                FirePropertyChangedEvent("Channels");
            }
        }
        public ChannelData()
        {

        }
    }
}
