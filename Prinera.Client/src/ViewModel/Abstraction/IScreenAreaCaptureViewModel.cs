/*
 * OnAreaSelectionCompleted takes a completion flag with System.Drawing start and end points;
 * MonitorIndex is read-only, and an event signals that the window closes.
 */
using System;
using System.Drawing;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IScreenAreaCaptureViewModel
    {
        event EventHandler<EventArgs> OnScreenAreaSelectWindowClose;
        void OnAreaSelectionCompleted( bool isSelectionComplete, Point startPoint, Point endPoint );
        int MonitorIndex { get; }
        bool DontShowAgain { get; set; }
    }
}
