using System;
using Prinera.Utilities.UI;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// WebCam preview player interface 
    /// Contains methods to interact with WebCamPreview control
    /// </summary>
    public interface IWebCamPreviewPlayer
    {
        /// <summary>
        /// Start WebCam Preview
        /// </summary>
        bool StartPreview();

        /// <summary>
        /// Start WebCam Preview at the specific location
        /// </summary>
        bool StartPreview(WindowLocation webCamPreviewLocation);

        /// <summary>
        /// Start WebCam preview at specific screen location and on a specific screen
        /// </summary>
        bool StartPreview(WindowLocation webCamPreviewLocation, int selectedScreenIndex);

        /// <summary>
        /// Stop WebCam Preview
        /// </summary>
        bool StopPreview();

        /// <summary>
        /// Toggle Media player preview window visibility
        /// </summary>
        /// <param name="isVisible"></param>
        void ToggleWebCamPreview(bool isVisible);

        /// <summary>
        /// For no webcam, set a default image
        /// </summary>
        void NoWebCamPreview();

        /// <summary>
        /// Gets handle to WebCam preview player
        /// </summary>
        IntPtr PlayerHandle { get; }

        /// <summary>
        /// Gets or Sets webcam player location relative to the host window.
        /// </summary>
        WindowLocation PlayerLocation { get; set; }
    }
}
