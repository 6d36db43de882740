/*
 * Wraps native media-processing calls (trim, chop, title and credit slides, audio mix) and reports
 * their percentage progress through a native callback. Each start method records the input and
 * builds the output path beside it. It then stores a matching stop call in _completedAction and
 * starts the native job. A nonzero start result resets state and throws. On success, a thread-pool
 * work item registers OnTrimProgressChanged as the callback and calls the native percentage query.
 * The callback updates Progress and raises ProgressChanged. When it reads 100, it runs the stored
 * stop call once, clears the busy state and raises the event a final time.
 */
using System;
using Prinera.Utilities.PInvoke;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Prinera.Client.ViewModel.Edit
{
    public class EditSingleMedia
    {
        /// <summary>
        /// A non-empty _file marks a job whose completion hasn't been handled yet. The callback
        /// clears it after the first 100, so later readings of 100 are ignored.
        /// </summary>
        private string _file;

        /// <summary>
        /// Busy flag checked by Trim, Chop, AddTitles and AddCredits. It is set before a job starts
        /// and cleared on start failure or completion.
        /// </summary>
        private bool _isTrimming;
        public event EventHandler ProgressChanged;

        protected virtual void OnProgressChanged()
        {
            EventHandler handler = ProgressChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private int _progress;
        /// <summary>
        /// Native stop call for the current job, run from the callback when progress reaches 100.
        /// </summary>
        private Action _completedAction;

        public void Trim(string file, string output, int startFrom, int upTo)
        {
            if (_isTrimming)
            {
                throw new Exception("Trim is alredy in progress. Cannot start another one.");
            }
            _isTrimming = true;
            _file = file;
            // Two trim points in the order start then end, passed with count 2.
            int[] startstop = new int[2];
            startstop[0] = startFrom;
            startstop[1] = upTo;
            // The output sits beside the input and keeps the input's extension: file "C:\m\a.mp4"
            // with output "x" gives "C:\m\x.mp4".
            string oFile = Path.Combine(Path.GetDirectoryName(_file), (output + (Path.GetExtension(_file))));
            _completedAction = () => PrineraAVSPInvoke.CL_MediaProcessTrimStop(oFile);
            int result = PrineraAVSPInvoke.CL_MediaProcessTrimStart(_file, oFile, startstop, 2);
            if (result != 0)
            {
                _isTrimming = false;
                _file = string.Empty;
                throw new Exception("Trim failed");
            }
            // GC.KeepAlive keeps the callback delegate reachable until the percentage call
            // returns, so native code never calls into a collected delegate.
            ThreadPool.QueueUserWorkItem((a) =>
            {
                var func = new PrineraAVSPInvoke.CL_Callback(OnTrimProgressChanged);
                PrineraAVSPInvoke.CL_SetCallback(func);
                PrineraAVSPInvoke.CL_MediaProcessGetTrimPercentage();
                GC.KeepAlive(func);
            });
        }

        public void Chop(string file, string output, int skipFrom, int skipTo, int maxLength)
        {
            if (_isTrimming)
            {
                throw new Exception("Chop is alredy in progress. Cannot start another one.");
            }
            _isTrimming = true;
            _file = file;
            // Four values passed with count 4: a leading 0, then skipFrom, skipTo and maxLength.
            int[] startstop = new int[4];
            startstop[0] = 0;
            startstop[1] = skipFrom;
            startstop[2] = skipTo;
            startstop[3] = maxLength;
            string oFile = Path.Combine(Path.GetDirectoryName(_file), (output + (Path.GetExtension(_file))));
            _completedAction = () => PrineraAVSPInvoke.CL_MediaProcessTrimStop(oFile);
            int result = PrineraAVSPInvoke.CL_MediaProcessTrimStart(_file, oFile, startstop, 4);
            if (result != 0)
            {
                _isTrimming = false;
                _file = string.Empty;
                throw new Exception("Chop failed");
            }
            ThreadPool.QueueUserWorkItem((a) =>
            {
                var func = new PrineraAVSPInvoke.CL_Callback(OnTrimProgressChanged);
                PrineraAVSPInvoke.CL_SetCallback(func);
                PrineraAVSPInvoke.CL_MediaProcessGetTrimPercentage();
                GC.KeepAlive(func);
            });
        }

        public void AddTitles(string file, string output, string image)
        {
            if (_isTrimming)
            {
                throw new Exception("Adding Titles is in progress. Cannot start another one.");
            }
            _isTrimming = true;
            _file = file;
            string oFile = Path.Combine(Path.GetDirectoryName(_file), (output + (Path.GetExtension(_file))));
            _completedAction = () => PrineraAVSPInvoke.CL_MediaProcessAddSlidesStop(oFile);
            // The image goes in the third argument; AddCredits passes it in the fourth instead.
            int result = PrineraAVSPInvoke.CL_MediaProcessAddSlidesStart(_file, oFile, image, null, null, null);
            if (result != 0)
            {
                _isTrimming = false;
                _file = string.Empty;
                throw new Exception("Adding Titles failed");
            }
            ThreadPool.QueueUserWorkItem((a) =>
            {
                var func = new PrineraAVSPInvoke.CL_Callback(OnTrimProgressChanged);
                PrineraAVSPInvoke.CL_SetCallback(func);
                PrineraAVSPInvoke.CL_MediaProcessGetAddSlidePercentage();
                GC.KeepAlive(func);
            });
        }

        public void AddCredits(string file, string output, string image)
        {
            if (_isTrimming)
            {
                throw new Exception("Adding Credits is in progress. Cannot start another one.");
            }
            _isTrimming = true;
            _file = file;
            string oFile = Path.Combine(Path.GetDirectoryName(_file), (output + (Path.GetExtension(_file))));
            _completedAction = () => PrineraAVSPInvoke.CL_MediaProcessAddSlidesStop(oFile);
            // Same flow as AddTitles, with the image passed in the credits position.
            int result = PrineraAVSPInvoke.CL_MediaProcessAddSlidesStart(_file, oFile, null, image, null, null);
            if (result != 0)
            {
                _isTrimming = false;
                _file = string.Empty;
                throw new Exception("Adding Credits failed");
            }
            ThreadPool.QueueUserWorkItem((a) =>
            {
                var func = new PrineraAVSPInvoke.CL_Callback(OnTrimProgressChanged);
                PrineraAVSPInvoke.CL_SetCallback(func);
                PrineraAVSPInvoke.CL_MediaProcessGetAddSlidePercentage();
                GC.KeepAlive(func);
            });
        }

        /// <summary>
        /// Unlike the other start methods, this one neither checks nor sets _isTrimming. _file is
        /// set to a non-empty value only so the completion branch of the callback runs.
        /// </summary>
        public void MixAudio(string video, string stereomix, string outfile)
        {
            _file = "1";
            _completedAction = () => PrineraAVSPInvoke.CL_MediaProcessAddBackgroundMusicStop(outfile);
            int result = PrineraAVSPInvoke.CL_MediaProcessAddBackgroundMusicStart(video, stereomix, outfile, 0, 0);

            if (result != 0)
            {
                throw new Exception("MixAudio failed");
            }
            else 
            {
                ThreadPool.QueueUserWorkItem((a) =>
                {
                    var func = new PrineraAVSPInvoke.CL_Callback(OnTrimProgressChanged);
                    PrineraAVSPInvoke.CL_SetCallback(func);
                    PrineraAVSPInvoke.CL_MediaProcessGetBackgroundMusicPercentage();
                    GC.KeepAlive(func);
                });
            }
        }

        /// <summary>
        /// Last percentage read from the native callback. It stays at 100 after a job completes
        /// until the next report.
        /// </summary>
        public int Progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// The native side passes a pointer to a 32-bit percentage. A reading of 100 while _file is
        /// empty, as after an earlier 100, raises no event. The method returns 0 in every case.
        /// </summary>
        private int OnTrimProgressChanged(IntPtr value)
        {
            _progress = Marshal.ReadInt32(value);
            if (_progress == 100)
            {
                if (!string.IsNullOrEmpty(_file))
                {
                    _completedAction();
                    _progress = 100;
                    _isTrimming = false;
                    _file = string.Empty;
                    OnProgressChanged();
                }
            }
            else
            {
                OnProgressChanged();
            }
            return 0;
        }
    }
}
