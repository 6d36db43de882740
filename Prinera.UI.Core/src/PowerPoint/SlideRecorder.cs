/*
 * Records a PowerPoint slide show as timed slide data plus exported slide images. The constructor
 * subscribes to the application's slide, build and show-end events and picks how slides are
 * exported. StartRecording creates the slides folder, starts the clock and hands the show window
 * to CaptureSlide. StopRecording unsubscribes, closes the last slide's duration and writes the
 * collected metadata file.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Office.Interop.PowerPoint;
using Prinera.Contracts;
using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.PowerPoint
{
    public partial class SlideRecorder
    {
        public SlideRecorder(Application ppApp, Presentation presentation, string outputFolder, Tuple<double, double> dpi, bool is2007)
        {
            _ppApp = ppApp;
            _presentation = presentation;
            _outputFolder = outputFolder;
            // The slides subfolder name and, later, the metadata file name come from AppSettings
            // keys; both sit under outputFolder.
            _slidesFolder = Path.Combine(outputFolder, AppSettings.Instance.GetValue<string>(AppKeys.PresentationSlideFolder));
            _dpi = dpi;
            _is2007 = is2007;
            _stopWatch = new Stopwatch();
            _data = new PresentationData { MsOfficeVersion = ppApp.Version };
            // Capturing the show window keeps the animation builds; that needs desktop composition and fails on 2016.
            _exportDelegate = PresentationRecorder.IsDesktopCompositionEnabled() && !ppApp.Version.StartsWith("16")
                ? (Action<SlideShowWindow, string>)ExportSlideWindow : ExportSlideRaw;

            // These handlers stay attached until StopRecording removes them.
            _ppApp.SlideShowNextSlide += OnNextSlide;
            _ppApp.SlideShowNextBuild += OnNextBuild;
            _ppApp.SlideShowEnd += OnSlideShowEnd;
        }

        public void StartRecording()
        {
            Trace.WriteLine("PrineraPresentationRecorder: Starting Recording");
            Directory.CreateDirectory(_slidesFolder);
            _data.StartTimestamp = DateTime.Now;
            _isRecording = true;
            _stopWatch.Start();
            CaptureSlide(_presentation.SlideShowWindow);
        }

        public void StopRecording()
        {
            Trace.WriteLine("PrineraPresentationRecorder: Stopping Recording");
            // The flag makes every call after the first return at once, so events are not
            // unsubscribed twice and the file is not rewritten.
            if (_recordingStopped)
            {
                return;
            }

            _recordingStopped = true;
            _isRecording = false;
            _stopWatch.Stop();
            _ppApp.SlideShowNextSlide -= OnNextSlide;
            _ppApp.SlideShowNextBuild -= OnNextBuild;
            _ppApp.SlideShowEnd -= OnSlideShowEnd;

            if (_prevSlide != null)
            {
                // The last slide has no following slide to end it, so its duration runs to the
                // stop time. For example, a slide starting at 42.0 s and stopped at 50.5 s gets
                // 8.5 s.
                _prevSlide.Duration = _stopWatch.Elapsed.TotalSeconds - _prevSlide.StartTime;
            }

            // Metadata is written only if the slides folder exists; StartRecording creates that
            // folder.
            if (Directory.Exists(_slidesFolder))
            {
                File.WriteAllText(Path.Combine(_outputFolder, AppSettings.Instance.GetValue<string>(AppKeys.PresentationMetadataFile)), _data.Serialize());
            }
        }
    }
}
