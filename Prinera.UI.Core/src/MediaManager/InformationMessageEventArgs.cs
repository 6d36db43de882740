using System;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Event argument class for information message event
    /// </summary>
    public class InformationMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for the InformationMessageEventArgs class
        /// </summary>
        /// <param name="informationMessage">Information message</param>
        public InformationMessageEventArgs(IInformationMessage informationMessage)
        {
            // The message is stored as given; null is not checked.
            this._informationMessage = informationMessage;
        }

        /// <summary>
        /// Get the value for information message
        /// </summary>
        public IInformationMessage InfoMessage
        {
            get { return this._informationMessage; }
        }

        private IInformationMessage _informationMessage;
    }
}
