/*
 * Client-side details of a recording session: capture version, first and last slide, and an edited
 * flag.
 */
using System;

namespace Prinera.Contracts.Metadata
{
    [Serializable]
    public class RecordingSessionClientMetaData
    {
        public string ClientCaptureVersion { get; set; }

        public SlideInfo StartSlide { get; set; }

        public SlideInfo EndSlide { get; set; }

        public bool IsEdited { get; set; }

        /// <summary>
        /// MemberwiseClone copies the string and bool; both SlideInfo objects are then copied as
        /// well, so changing a copy's slides leaves the original alone.
        /// </summary>
        public RecordingSessionClientMetaData CreateCopy()
        {
            var copy = MemberwiseClone() as RecordingSessionClientMetaData;

            if (copy != null)
            {
                if (StartSlide != null)
                    copy.StartSlide = StartSlide.CreateCopy();

                if (EndSlide != null)
                    copy.EndSlide = EndSlide.CreateCopy();
            }

            return copy;
        }
    }
}
