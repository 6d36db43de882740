using System;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Event argument class for RecordingCompleted event
    /// </summary>
    public class RecordingCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for the RecordingCompletedEventArgs class
        /// </summary>
        /// <param name="recordingSaved">bool recordingSaved</param>
        public RecordingCompletedEventArgs(bool recordingSaved)
            : this(recordingSaved, string.Empty)
        {
        }

        /// <summary>
        /// Constructor for the RecordingCompletedEventArgs class
        /// </summary>
        /// <param name="recordingSaved">Indicates whether recording is saved or not</param>
        /// <param name="errorMessage">Error message</param>
        public RecordingCompletedEventArgs(bool recordingSaved, string errorMessage)
        {
            // A null errorMessage overrides the empty-string default.
            this._recordingSaved = recordingSaved;
            this._errorMessage = errorMessage;
        }

        /// <summary>
        /// Get the value for recording saved
        /// </summary>
        public bool RecordingSaved
        {
            get { return this._recordingSaved; }
        }
        
        /// <summary>
        /// Get the value for error message
        /// </summary>
        public string ErrorMessage
        {
            get { return this._errorMessage; }
        }

        #region Private Declarations
        private bool _recordingSaved;
        /// <summary>
        /// The one-argument constructor passes an empty string, so ErrorMessage is not null on that
        /// path.
        /// </summary>
        private string _errorMessage = string.Empty;
        #endregion
    }
}
