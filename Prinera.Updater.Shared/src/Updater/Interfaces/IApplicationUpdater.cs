using System;

namespace Prinera.Updater.Shared.Updater.Interfaces
{
    /// <summary>
    /// Interface IApplicationUpdater
    /// </summary>
    public interface IApplicationUpdater
    {
        /// <summary>
        /// Occurs when [software update about to start].
        /// </summary>
        event EventHandler<SoftwareUpdateAboutToStartEventArgs> SoftwareUpdateAboutToStart;

        /// <summary>
        /// Occurs when [software update started].
        /// </summary>
        event EventHandler<EventArgs> SoftwareUpdateStarted;

        /// <summary>
        /// Gets a value indicating whether this instance is update ready to install.
        /// </summary>
        /// <value><c>true</c> if this instance is update ready to install; otherwise, <c>false</c>.</value>
        bool IsUpdateReadyToInstall { get; }

        /// <summary>
        /// Starts the watch for.
        /// </summary>
        /// <param name="downloadUri">The download URI.</param>
        /// <param name="application">The application.</param>
        /// <param name="partner">The partner.</param>
        void StartWatchFor(string downloadUri, string application, string partner);

        /// <summary>
        /// Stops the watch.
        /// </summary>
        void StopWatch();
    }
}
