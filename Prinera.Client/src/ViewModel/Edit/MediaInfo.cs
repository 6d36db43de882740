/*
 * Static helpers that ask the native media library for a file's duration, pixel size and average
 * frame rate. They fall back to 0.0 or Size.Empty when the path is not an existing file, and
 * GetMediaDimension alone also accepts a directory, taking its size from an image under it.
 */
using System.IO;
using System.Windows;
using System.Linq;

using Prinera.Utilities.PInvoke;

namespace Prinera.Client.ViewModel.Edit
{
    public class MediaInfo
    {
        public static double GetDuration(string media)
        {
            if (File.Exists(media))
            {
                return PrineraAVSPInvoke.CL_MediaGetDuration(media);
            }
            else
                return 0.0;
        }

        public static Size GetMediaDimension(string media)
        {
            if (File.Exists(media))
            {
                uint width = 0, height = 0;
                PrineraAVSPInvoke.CL_MediaGetDimensions(media, ref width, ref height);
                return new Size((double)width, (double)height);
            }
            else if (Directory.Exists(media))
            {
                // its a presentation
                var slidepath = Path.Combine(media, "Slides");
                // A directory is read as a presentation: the first entry returned for its "Slides"
                // subfolder is opened as a bitmap, so an empty folder makes First throw
                // InvalidOperationException.
                var slide = Directory.GetFiles(slidepath).First();
                var image = new System.Drawing.Bitmap(slide);
                return new Size(image.Width, image.Height);
            }

            return System.Windows.Size.Empty;
        }

        public static double GetFps(string media)
        {
            if (File.Exists(media))
            {
                return PrineraAVSPInvoke.CL_MediaGetAverageFrameRate(media);
            }
            else
                return 0.0;
        }
    }
}
