/*
 * Editor playback contract: load session metadata, transport controls, a Seek taking a double,
 * TimeSpan position and duration, and loaded and ended events.
 */
using System;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.Views.Edit
{
    public interface IMediaPlayer
    {
        void Load(RecordingSessionMetadata metadata);
        void Play();
        void Pause();
        void Stop();
        void Rewind();
        void Seek(double time);
        void ReleaseFile();
        TimeSpan Position { get; set; }
        TimeSpan Duration { get; }

        event EventHandler MediaLoaded;
        event EventHandler MediaEnded;
    }
}
