/*
 * Delegate signatures for media manager events: client and server upload progress and completion,
 * information messages, recording completion and stop, and player state changes. Each takes a
 * sender and an event-args object, and RecordingStoppedEventHandler alone uses plain EventArgs.
 */
using System;
using Prinera.Contracts;

namespace Prinera.UI.Core.MediaManager
{
    public delegate void OnFileUploadCompletedEventHandler(object sender, ClientUploadFileCompletedEventArgs e);
    public delegate void OnFileUploadProgressChangedEventHandler(object sender, ClientUploadProgressChangedEventArgs e);
    public delegate void OnInformationMessageEventHandler(object sender, InformationMessageEventArgs e);
    public delegate void OnUploadFileCompletedEventHandler(object sender, ServerUploadFileCompletedEventArgs e);
    public delegate void OnUploadProgressChangedEventHandler(object sender, ServerUploadProgressChangedEventArgs e);
    public delegate void RecordingCompletedEventHandler(object sender, RecordingCompletedEventArgs e);
    public delegate void RecordingStoppedEventHandler(object sender, EventArgs e);
    public delegate void StateChangedEventHandler(object source, PlayerStateEventArgs e);
}
