using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    /// <summary>
    /// Event data describing a trim request: whether trimming is active, plus start and end trim
    /// points, all set at construction and writable afterwards.
    /// </summary>
    public class MediaTrimEventArgs : EventArgs
    {
        public MediaTrimEventArgs(bool isMediaTrimming, double startTrimPoint, double endTrimPoint)
        {
            IsMediaTrimming = isMediaTrimming;
            StartTrimValue = startTrimPoint;
            EndTrimValue = endTrimPoint;
        }

        public double StartTrimValue { get; set; } //support double value also

        public double EndTrimValue { get; set; } //support double value also

        public bool IsMediaTrimming { get; set; }
    }
}
