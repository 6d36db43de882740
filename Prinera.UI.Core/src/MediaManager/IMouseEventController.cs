namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// interface for drawing lines
    /// </summary>
    public interface IMouseEventController
    {
        /// <summary>
        /// Method to Initialize
        /// </summary>
        void Initialize();

        /// <summary>
        /// Method to UnInitialize
        /// </summary>
        void UnInitialize();
    }
}
