/*
 * Contract for watching for application updates and downloading one, with callbacks for when an
 * update is available and when the download completes.
 */
using System;

namespace Prinera.Contracts.Interfaces.Updates
{
    public interface IAppUpdateMonitor
    {
        void StartMonitoring(UpdateDetails details, Action onAvailble);
        void StopMonitoring();
        void DownloadUpdate(UpdateDetails updateDetails, Action onDownloadComplete);
    }
}
