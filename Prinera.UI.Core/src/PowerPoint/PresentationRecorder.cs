/*
 * Drives the presentation application over COM to record a presentation. Run must come first: it
 * opens the file read-only with no window, saves and turns off presenter view unless the version
 * string starts with "12", starts the show paused and creates the SlideRecorder. StartRecording
 * starts the recorder and then lets the show run, and Pause and Resume toggle both. StopRecording
 * stops the recorder and always closes the presentation and quits the application. Each static
 * helper opens its own application instance, and GetPreview and CanRecord close it again.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Tuple = System.Tuple;

namespace Prinera.UI.Core.PowerPoint
{
    public class PresentationRecorder : IDisposable
    {
        #region Member Variables

        private const string Pipe = "net.pipe://localhost/PrineraPresentationRecorder";

        private readonly string _presentationFile;
        private readonly string _outputFolder;

        /// <summary>
        /// Passed on to the SlideRecorder.
        /// </summary>
        private readonly Tuple<double, double> _dpi;

        private Presentation _presentation;
        /// <summary>
        /// Set by StartRecording. Pause, Resume and StopRecording reach the recorder only when it
        /// is true.
        /// </summary>
        private bool _isRecording;

        /// <summary>
        /// Holds the presenter-view setting from before Run changed it. ClosePresentation writes it
        /// back.
        /// </summary>
        private MsoTriState _revertPresenterView;
        private Application _ppApp;
        private SlideRecorder _slideRecorder;
        /// <summary>
        /// Stays true until Run reads the version, so a ClosePresentation before Run skips
        /// restoring presenter view.
        /// </summary>
        private bool _is2007 = true; // Default to 2007
        #endregion Member Variables

        [DllImport("dwmapi.dll")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        public PresentationRecorder(string presentationFile, string outputFolder, Tuple<double, double> dpi)
        {
            _presentationFile = presentationFile;
            _outputFolder = outputFolder;
            _dpi = dpi;
        }

        /// <summary>
        /// Exports slide 1 (the Slides collection starts at 1) at captureWidth, with the height
        /// derived from the slide ratio. For example, a 960×540 slide at width 320 gives 320×180.
        /// The application is closed before the image is loaded. With no slides it returns null.
        /// </summary>
        public static BitmapImage GetPreview(string presentationFile, int captureWidth, int captureHeight)
        {
            Presentation presentation = OpenPresentation(presentationFile);
            Application application = presentation.Application;

            if (presentation.Slides.Count > 0)
            {
                float ratio = presentation.PageSetup.SlideWidth/presentation.PageSetup.SlideHeight;
                // A GUID name keeps concurrent previews from sharing a temp file.
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");

                presentation.Slides[1].Export(file, "jpg", captureWidth, (int) (captureWidth/ratio));
                presentation.Close();
                application.Quit();

                // Read the bytes of the image into a bitmap image and return it.
                BitmapImage thumb = new BitmapImage();
                thumb.BeginInit();
                thumb.UriSource = new Uri(file);
                thumb.CacheOption = BitmapCacheOption.OnLoad; // Required since we delete the temp file.
                thumb.EndInit();

                // Delete the temp file.
                File.Delete(file);

                return thumb;
            }

            presentation.Close();
            application.Quit();
            return null;
        }

        /// <summary>
        /// Determins whether the presentation has any slides.
        /// </summary>
        /// <param name="presentationFile">The file name of the presentation.</param>
        /// <returns>true, if the presentation can be recored. Otherwise, false.</returns>
        public static bool CanRecord(string presentationFile)
        {
            Presentation presentation = OpenPresentation(presentationFile);
            Application application = presentation.Application;
            // The application is opened only to count slides and is closed and quit before
            // returning.
            bool canRecord = presentation.Slides.Count > 0;
            presentation.Close();
            application.Quit();
            return canRecord;
        }

        /// <summary>
        /// Determins whether the presentation animations can be captured.
        /// </summary>
        public static bool CanRecordAnimations()
        {
            Application ppApp = new Application();
            // Returns true only when desktop composition is on and the application version string
            // does not start with "16".
            bool is2016 = ppApp.Version.StartsWith("16"); 
            return IsDesktopCompositionEnabled() && !is2016;
        }

        public void Run()
        {
            _presentation = OpenPresentation(_presentationFile);
            _ppApp = _presentation.Application;
            _is2007 = _ppApp.Version.StartsWith("12");
            if (!_is2007)
            {
                // Saved before it is switched off, so ClosePresentation can restore the user's
                // setting.
                _revertPresenterView = _presentation.SlideShowSettings.ShowPresenterView;
                _presentation.SlideShowSettings.ShowPresenterView = MsoTriState.msoFalse;
            }

            // The show opens paused on its first slide; StartRecording sets it running.
            SlideShowWindow window = _presentation.SlideShowSettings.Run();
            window.View.State = PpSlideShowState.ppSlideShowPaused;
            window.Activate();
            // Created after the show window exists, because the recorder receives the running
            // presentation.
            _slideRecorder = new SlideRecorder(_ppApp, _presentation, _outputFolder, _dpi, _is2007);
        }

        public void StartRecording()
        {
            // Set before the try, so it stays true even if starting fails and the presentation is
            // closed.
            _isRecording = true;
            try
            {
                // Start Recording.
                _slideRecorder.StartRecording();

                // Begin slide show.
                _presentation.SlideShowWindow.View.State = PpSlideShowState.ppSlideShowRunning;
            }
            catch
            {
                // Starting failures close the show and quit the application, then rethrow to the
                // caller.
                ClosePresentation();
                throw;
            }
        }

        public void Pause()
        {
            try
            {
                if (_isRecording)
                {
                    _slideRecorder.Pause();
                    _presentation.SlideShowWindow.View.State = PpSlideShowState.ppSlideShowPaused;
                }
            }
            catch
            {
                // Unlike StartRecording, failures here close the presentation and are swallowed.
                ClosePresentation();
            }
        }

        public void Resume()
        {
            try
            {
                if (_isRecording)
                {
                    _slideRecorder.Resume();
                    _presentation.SlideShowWindow.View.State = PpSlideShowState.ppSlideShowRunning;
                }
            }
            catch
            {
                ClosePresentation();
            }
        }

        public void StopRecording()
        {
            try
            {
                if (_isRecording)
                {
                    _slideRecorder.StopRecording();
                }
            }
            finally
            {
                // The finally block closes the presentation even when stopping throws; the
                // exception still propagates.
                ClosePresentation();
            }
        }

        private void ClosePresentation()
        {
            // Restore, close and quit run in that order. Any failure skips the remaining steps and
            // is swallowed.
            try
            {
                if (!_is2007)
                {
                    _presentation.SlideShowSettings.ShowPresenterView = _revertPresenterView;
                }
                _presentation.Close();
                _ppApp.Quit();
            }
            catch (Exception)
            {
                //Swallow Any Exceptions
                return;
            }
            finally
            {
                // The finally block clears the references in every case. A second call then fails
                // inside the try and is swallowed.
                _ppApp = null;
                _presentation = null;
            }
        }

        public void Dispose()
        {
            // Only clears the references; nothing is closed here.
            _presentation = null;
            _ppApp = null;
        }

        private static Presentation OpenPresentation(string presentationFile)
        {
            // A new application instance is created on every call. The Open flags request
            // read-only, untitled and no window.
            Application application = new Application();
            return application.Presentations.Open(presentationFile, MsoTriState.msoTrue, MsoTriState.msoTrue,
                                                  MsoTriState.msoFalse);
        }

        public static bool IsDesktopCompositionEnabled()
        {
            bool aeroEnabled = false;

            // A missing dwmapi.dll or other failure is treated as composition being off.
            try
            {
                DwmIsCompositionEnabled(out aeroEnabled);
            }
            catch
            {
                aeroEnabled = false;
            }

            return aeroEnabled;
        }
    }
}
