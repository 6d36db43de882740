/*
 * Takes one screenshot of every connected screen, stores the screenshots in the shared
 * RecordingContext, then raises FlowItemCompleted. Activate hides the main window and defers the
 * capture to a background-priority dispatcher call, so the hide can be processed before pixels are
 * copied. FlowItemCancelled is never raised, DeActivate does nothing, and Cleanup clears the
 * stored screenshots.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Prinera.Client.Views;
using Prinera.Contracts;
using Prinera.Utilities.Localization;
using Bitmap = System.Drawing.Bitmap;

namespace Prinera.Client.Flows.MultVideo.FlowItems
{
    public class ScreenshotItem : IRecordingFlowItem<RecordingContext>
    {
        private readonly List<string> _files = new List<string>();

        public event EventHandler FlowItemCompleted;

        public event EventHandler FlowItemCancelled;

        public RecordingContext RecordingContext { get; set; }

        public void Activate()
        {
            System.Windows.Application.Current.MainWindow.Hide();
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                                   {
                                                                       RecordingContext.Screenshots = CaptureAllDesktops();
                                                                       FlowItemCompleted?.Invoke(this, new EventArgs());
                                                                   }), DispatcherPriority.Background);
        }

        public void DeActivate()
        {
        }

        public void Cleanup()
        {
            RecordingContext.Screenshots = null;
        }

        private IEnumerable<System.Windows.Media.ImageSource> CaptureAllDesktops()
        {
            // Screenshots pass through a temporary folder under the user's working directory,
            // named from a localized string and created when it does not yet exist.
            var tempPath = Path.Combine(AppSettings.Instance.UserWorkingDirectory, LocalizationManager.GetValue("S_TempFolderName"));
            var result   = new List<System.Windows.Media.ImageSource>();
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            var screens = Screen.AllScreens.Select((screen, index) => new {screen, index});
            foreach (var screenAndIndex in screens)
            {
                var screen   = screenAndIndex.screen;
                // Each bitmap matches its screen's bounds and is copied from that screen's
                // position on the virtual desktop to the bitmap's origin. For example, a 1280x1024
                // screen at X=1920, Y=0 yields a 1280x1024 image taken from (1920, 0).
                var bitmap   = new Bitmap(screen.Bounds.Width, screen.Bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                var graphics = Graphics.FromImage(bitmap);
                graphics.CopyFromScreen(screen.Bounds.X,
                                        screen.Bounds.Y,
                                        0,
                                        0,
                                        screen.Bounds.Size,
                                        CopyPixelOperation.SourceCopy);
                // A GUID file name keeps captures from different screens and different runs from
                // sharing a file.
                var fileName = Path.Combine(tempPath, Guid.NewGuid() + ".bmp");
                _files.Add(fileName);
                bitmap.Save(fileName);
                var bitmapSource = new BitmapImage();
                bitmapSource.BeginInit();
                bitmapSource.UriSource   = new Uri(fileName, UriKind.Absolute);
                // OnLoad reads the whole file during EndInit, which lets the file be deleted right
                // after while the image stays usable.
                bitmapSource.CacheOption = BitmapCacheOption.OnLoad;
                bitmapSource.EndInit();
                result.Add(bitmapSource);
                File.Delete(fileName);
            }
            return result;
        }
    }
}
