using System;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Event argument class to hold the player state
    /// </summary>
    public class PlayerStateEventArgs : EventArgs
    {
        #region Public Methods
        /// <summary>
        /// Constructor for the PlayerStateEventArgs class
        /// </summary>
        /// <param name="playerState">Enum player state value</param>
        public PlayerStateEventArgs(MediaPlayerState playerState)
        {
            // The state is fixed at construction and has no setter.
            this._playerState = playerState;
        }

        /// <summary>
        /// Get the value for Player State
        /// </summary>
        public MediaPlayerState PlayerState
        {
            get { return this._playerState; }
        }
        #endregion

        #region Private Declarations
        
        private MediaPlayerState _playerState;
        
        #endregion
    }
}
