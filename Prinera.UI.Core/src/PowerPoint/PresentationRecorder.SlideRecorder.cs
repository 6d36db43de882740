/*
 * Records a running slide show as a sequence of JPEG images with timing. The slide-change and
 * build handlers and Resume all call CaptureSlide. It saves the current view through the export
 * delegate, which has the signature of ExportSlideRaw and ExportSlideWindow, and appends a
 * PresentationSlide to _data.Slides. Each capture also fills in the previous slide's duration.
 * Pause and Resume stop and restart the stopwatch, so paused time is excluded from every StartTime
 * and Duration. Slide titles and text are read only when _is2007 is false.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Remoting;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Prinera.Contracts.Metadata;
using Tuple = System.Tuple;

namespace Prinera.UI.Core.PowerPoint
{
    public partial class SlideRecorder : IDisposable
    {
        /// <summary>
        /// Passed as-is as the regular-expression pattern in CleanInvalidXmlChars.
        /// </summary>
        private const string InvliadChars = "\t\r\n";

        /// <summary>
        /// Passed to ScreenCapture.CaptureWindow when window capture is used for export.
        /// </summary>
        private readonly Tuple<double, double> _dpi;

        /// <summary>
        /// Gates CaptureSlide: Pause clears it and Resume sets it.
        /// </summary>
        private bool _isRecording;
        private Stopwatch _stopWatch;

        private string _outputFolder;
        private string _slidesFolder;

        private PresentationData _data;

        private Presentation _presentation;
        /// <summary>
        /// Once set, Pause and Resume return without touching the stopwatch or capturing.
        /// </summary>
        private bool _recordingStopped;
        /// <summary>
        /// The most recent entry. Its Duration stays 0 until the next capture computes it.
        /// </summary>
        private PresentationSlide _prevSlide;
        /// <summary>
        /// Post-incremented on each capture, so successive images get consecutive numeric file
        /// names.
        /// </summary>
        private int _index;
        private Application _ppApp;
        private Action<SlideShowWindow, string> _exportDelegate;
        private bool _is2007;
        public void Pause()
        {
            Trace.WriteLine("PrineraPresentationRecorder: Pausing Recording");
            if (_recordingStopped)
            {
                return;
            }

            // Stopping the stopwatch freezes Elapsed, so time spent paused is not counted.
            _isRecording = false;
            _stopWatch.Stop();
        }

        public void Resume()
        {
            Trace.WriteLine("PrineraPresentationRecorder: Resuming Recording");
            if (_recordingStopped)
            {
                return;
            }

            _isRecording = true;
            _stopWatch.Start();
            // Capturing on resume adds a new entry for the slide on screen. For example, slide A
            // starts at 10 s and the show is paused at 15 s; on resume the capture still reads 15
            // s, so A's Duration becomes 5.
            CaptureSlide(_presentation.SlideShowWindow);
        }

        private void OnSlideShowEnd(Presentation pres)
        {
            StopRecording();
        }

        private void OnNextBuild(SlideShowWindow wn)
        {
            Trace.WriteLine("SlideShowNextBuild: " + wn.View.Slide.SlideID + ": " + _index);

            // Each animation build also produces its own image and entry, so one SlideID can
            // appear several times.
            CaptureSlide(wn);
            wn.View.AcceleratorsEnabled = MsoTriState.msoTrue;
        }

        private void OnNextSlide(SlideShowWindow wn)
        {
            Trace.WriteLine("SlideShowNextSlide: " + wn.View.Slide.SlideID + ": " + _index);

            CaptureSlide(wn);
            wn.View.AcceleratorsEnabled = MsoTriState.msoTrue;
        }

        private void CaptureSlide(SlideShowWindow wn)
        {
            if (!_isRecording)
            {
                return;
            }

            // Elapsed is read before exporting, so the time the export takes does not shift
            // StartTime.
            double elapsed = _stopWatch.Elapsed.TotalSeconds;
            string file = Path.Combine(_slidesFolder, _index++ + ".jpg");

            _exportDelegate(wn, file);

            // Example: captures at 0, 4.5 and 12 seconds give durations of 4.5 and 7.5, and the
            // third entry keeps 0.
            if (_prevSlide != null)
            {
                _prevSlide.Duration = elapsed - _prevSlide.StartTime;
            }

            PresentationSlide slide = new PresentationSlide
                                          {
                                              Image = Path.GetFileName(file),
                                              StartTime = elapsed,
                                              Duration = 0,
                                              ID = wn.View.Slide.SlideID
                                          };

            // Index 0 holds the title and index 1 the body text.
            string[] slideContent = GetSlideContent(wn.View.Slide);
            slide.Title = slideContent[0];
            slide.Content = slideContent[1];

            _prevSlide = slide;
            _data.Slides.Add(slide);
        }

        private string GetSlideTitle(Slide slide)
        {
            // When _is2007 is set, titles are never read and are always empty.
            if (_is2007)
            {
                return string.Empty;
            }
            // Any exception while reading the title shape is swallowed and yields an empty title.
            try
            {
                if (slide.Shapes.Title.HasTextFrame == MsoTriState.msoTrue)
                {
                    if (slide.Shapes.Title.TextFrame.HasText == MsoTriState.msoTrue)
                    {
                        return CleanInvalidXmlChars(slide.Shapes.Title.TextFrame.TextRange.Text.Trim());
                    }
                }
            }
            catch (Exception)
            {
            }
            return String.Empty;
        }

        private string[] GetSlideContent(Slide slide)
        {
            // The title is fetched first so that a text box repeating it can be left out of the
            // body.
            string title = GetSlideTitle(slide);
            StringBuilder slideContent = new StringBuilder();
            if(!_is2007)
            { 
                // An exception ends the loop, but text gathered before it is kept.
                try
                {
                    foreach (Microsoft.Office.Interop.PowerPoint.Shape shape in slide.Shapes)
                    {
                        if (String.IsNullOrEmpty(shape.Title)) //we've moved title in diff metadata
                        {
                            if ((shape.HasTextFrame == MsoTriState.msoTrue))
                            {
                                if ((shape.TextFrame.HasText == MsoTriState.msoTrue))
                                {
                                    string txt = CleanInvalidXmlChars(shape.TextFrame.TextRange.Text.Trim());
                                    // Every kept shape adds its trimmed text plus a newline. A
                                    // shape whose text equals the title is skipped.
                                    if (String.IsNullOrEmpty(title) || txt != title)
                                    {
                                        slideContent.Append(txt + Environment.NewLine);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return new string[] { title, slideContent.ToString() };
        }

        private static string CleanInvalidXmlChars(string text)
        {
            // Null and empty input both return an empty string, so callers never get null.
            if (String.IsNullOrEmpty(text))
                return String.Empty;

            string re = InvliadChars;
            return Regex.Replace(text, re, "");
        }

        private void ExportSlideRaw(SlideShowWindow wn, string file)
        {
            // Renders the slide itself at the page-setup size, independent of the window on
            // screen.
            wn.View.Slide.Export(file, "JPG", (int)wn.Presentation.PageSetup.SlideWidth, (int)wn.Presentation.PageSetup.SlideHeight);
        }

        private void ExportSlideWindow(SlideShowWindow wn, string file)
        {
            // Captures the show window's pixels, then crops them about the centre to the slide's
            // aspect ratio.
            using (Image img = ScreenCapture.CaptureWindow(new IntPtr(wn.HWND), _dpi))
            {
                float slideAspect = wn.Presentation.PageSetup.SlideWidth/wn.Presentation.PageSetup.SlideHeight;
                float imgAspect = (float)img.Width / (float)img.Height;

                // A difference under 0.1 saves the capture uncropped.
                if (Math.Abs(slideAspect - imgAspect) < 0.1)
                {
                    // Aspect ratios are similar - let's not crop. Slight crops can remove subtitles.
                    img.Save(file, ImageFormat.Jpeg);
                }
                else if (slideAspect > imgAspect)
                {
                    // The window is too tall. For example, a 960×540 slide (about 1.778) in a
                    // 1280×1024 capture (1.25) gives a height of 720 and a top offset of 152,
                    // keeping a 1280×720 band.
                    float newheight = img.Width / slideAspect;

                    Rectangle cropRect = new Rectangle(0, (int)((img.Height - newheight) / 2), img.Width, (int)newheight);

                    using (Bitmap src = new Bitmap(img))
                    using (Bitmap cropped = src.Clone(cropRect, img.PixelFormat))
                        cropped.Save(file, ImageFormat.Jpeg);
                }
                else
                {
                    // The window is too wide. For example, a 4:3 slide in a 1920×1080 capture
                    // gives a width of 1440 and a left offset of 240.
                    float newWidth = img.Height * slideAspect;

                    Rectangle cropRect = new Rectangle((int)((img.Width - newWidth) / 2), 0, (int)newWidth, img.Height);

                    using (Bitmap src = new Bitmap(img))
                    using (Bitmap cropped = src.Clone(cropRect, img.PixelFormat))
                        cropped.Save(file, ImageFormat.Jpeg);
                }
            }
        }

        public void Dispose()
        {
            // Only drops the references; the show and the application are not closed here.
            _presentation = null;
            _ppApp = null;
        }
    }
}
