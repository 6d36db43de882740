/*
 * Plain settings for a screen recording: full-screen or a region between two points, a monitor
 * index, and whether to record a webcam and which one.
 */
using System.Drawing;

namespace Prinera.Client.Model
{
    public class RecordScreenOptions
    {
        public bool FullScreen { get; set; }
        public Point Start { get; set; }
        public Point End { get; set; }
        public int Monitor { get; set; }
        public bool RecordWebcam { get; set; }
        public int Webcam { get; set; }
    }
}
