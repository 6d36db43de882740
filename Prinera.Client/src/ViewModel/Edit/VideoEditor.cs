/*
 * Applies one edit (trim, chop, titles or credits) to a list of files one after another, using one
 * EditSingleMedia helper per edit kind. A public start method queues all files, records a
 * generated output name and starts the first file. When the current file reaches 100, the helper's
 * ProgressChanged handler starts the next queued file; when the queue is empty, the batch ends at
 * 100. Overall Progress adds the share of finished files to the current file's progress divided by
 * the file count. CanTrim and CanChop validate edit points before a run.
 */
using System;
using System.Collections.Generic;
using Prinera.Utilities.Localization;

namespace Prinera.Client.ViewModel.Edit
{
    public class VideoEditor
    {
        /// <summary>
        /// Percentage contributed by finished files, recomputed each time a file completes.
        /// </summary>
        private int _filePercentage;

        public VideoEditor()
        {
            _trimhelper = new EditSingleMedia();
            _trimhelper.ProgressChanged += (sender, args) =>
            {
                if (_trimhelper.Progress == 100)
                {
                    // With 4 files, the first completes while 3 remain queued: (4 - 3) / 4 * 100 =
                    // 25. Midway through the second file, at helper progress 60, the else branch
                    // below gives 25 + 60 / 4 = 40.
                    _filePercentage = (int)(((_files.Length - _streams.Count) / ((double) _files.Length)) * 100);
                    Progress = _filePercentage;
                    if (_streams.Count > 0)
                    {
                        OnProgressChanged();
                        // The name is recorded before its job starts, so EditedFiles lists outputs
                        // in input order. Each entry is a bare GUID that the helper places beside
                        // its input with the input's extension.
                        string fileName = Guid.NewGuid().ToString();
                        EditedFiles.Add(fileName);
                        _trimhelper.Trim(_streams.Dequeue(), fileName, _trimFrom, _trimTo);
                    }
                    else
                    {
                        Progress = 100;
                        OnProgressChanged();
                    }
                }
                else
                {
                    Progress = _filePercentage + ((int) (((float) _trimhelper.Progress) / (_files.Length)));
                    OnProgressChanged();
                }
            };
            _chophelper = new EditSingleMedia();
            _chophelper.ProgressChanged += (sender, args) =>
            {
                if (_chophelper.Progress == 100)
                {
                    _filePercentage = (int)(((_files.Length - _streams.Count) / ((double)_files.Length)) * 100);
                    Progress = _filePercentage;
                    if (_streams.Count > 0)
                    {
                        OnProgressChanged();
                        string fileName = Guid.NewGuid().ToString();
                        EditedFiles.Add(fileName);
                        // Chop reuses _trimFrom and _trimTo as the skip points.
                        _chophelper.Chop(_streams.Dequeue(), fileName, _trimFrom, _trimTo, _maxlen);
                    }
                    else
                    {
                        Progress = 100;
                        OnProgressChanged();
                    }
                }
                else
                {
                    Progress = _filePercentage + ((int)(((float)_chophelper.Progress) / (_files.Length)));
                    OnProgressChanged();
                }
            };
            _slidehelper = new EditSingleMedia();
            _slidehelper.ProgressChanged += (sender, args) =>
            {
                if (_slidehelper.Progress == 100)
                {
                    _filePercentage = (int)(((_files.Length - _streams.Count) / ((double)_files.Length)) * 100);
                    Progress = _filePercentage;
                    if (_streams.Count > 0)
                    {
                        OnProgressChanged();
                        string fileName = Guid.NewGuid().ToString();
                        EditedFiles.Add(fileName);
                        // One helper serves both titles and credits, so Mode decides which slide
                        // call continues the batch.
                        if (Mode == EditMode.AddCredits)
                        {
                            _slidehelper.AddCredits(_streams.Dequeue(), fileName, _slide);
                        }
                        else
                        {
                            _slidehelper.AddTitles(_streams.Dequeue(), fileName, _slide);
                        }
                    }
                    else
                    {
                        Progress = 100;
                        // The slide image is cleared only after the last file completes.
                        _slide = null;
                        OnProgressChanged();
                    }
                }
                else
                {
                    Progress = _filePercentage + ((int)(((float)_slidehelper.Progress) / (_files.Length)));
                    OnProgressChanged();
                }
            };
        }
        public event EventHandler ProgressChanged;

        protected void OnProgressChanged()
        {
            EventHandler handler = ProgressChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Spans of 10 or less are rejected before bounds are checked. For example, 0 to 10 fails
        /// with the length message and 0 to 11 passes it; upTo above maxLength or a negative start
        /// then fails with the points warning. The message stays empty on success.
        /// </summary>
        public static bool CanTrim(int startFrom, int upTo, int maxLength, out string message)
        {
            message = string.Empty;
            if ((upTo - startFrom) <= 10)
            {
                message = LocalizationManager.GetValue("S_MediaTrimLengthError");
                return false;
            }

            if (upTo > maxLength || startFrom < 0)
            {
                message = LocalizationManager.GetValue("S_MediaTrimPointsWarning");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The length left after the skipped range is checked first. maxLength 100 skipping 20 to
        /// 90 leaves 30 and passes, while skipping 5 to 95 leaves 10 and fails. A reversed range
        /// gives a negative skipped length, so it passes this check and fails the next one.
        /// </summary>
        public static bool CanChop(int skipFrom, int skipTo, int maxLength, out string message)
        {
            message = string.Empty;
            if ((maxLength - (skipTo - skipFrom)) <= 10)
            {
                message = LocalizationManager.GetValue("S_MediaChopLengthError");
                return false;
            }

            if (skipFrom > skipTo || skipTo > maxLength || skipFrom < 0)
            {
                message = LocalizationManager.GetValue("S_MediaTrimPointsWarning");
                return false;
            }
            return true;
        }


        /// <summary>
        /// An empty files array makes Dequeue throw InvalidOperationException after state has been
        /// reset. If the trim helper is still busy, its Trim call throws.
        /// </summary>
        public void TrimMedia(string[] files, int startFrom, int upTo)
        {
            Progress = 0;
            Mode = EditMode.Trim;

            _files = files;
            _trimFrom = startFrom;
            _trimTo = upTo;
            _filePercentage = 0;
            // The list is replaced rather than cleared, so a list obtained from an earlier run is
            // left unchanged.
            EditedFiles = new List<string>();
            _streams = new Queue<string>(_files.Length);
            
            foreach (var file in _files)
            {
                 _streams.Enqueue(file);
            }
            string fileName = Guid.NewGuid().ToString();
            EditedFiles.Add(fileName);
            _trimhelper.Trim(_streams.Dequeue(), fileName, _trimFrom, _trimTo);
        }

        /// <summary>
        /// Same sequence as TrimMedia; maxLength is kept for every later Chop call in the batch.
        /// </summary>
        public void ChopMedia(string[] files, int skipFrom, int skipTo, int maxLength)
        {
            Progress = 0;
            Mode = EditMode.Chop;

            _files = files;
            _trimFrom = skipFrom;
            _trimTo = skipTo;
            _maxlen = maxLength;
            _filePercentage = 0;
            EditedFiles = new List<string>();
            _streams = new Queue<string>(_files.Length);

            foreach (var file in _files)
            {
                _streams.Enqueue(file);
            }
            string fileName = Guid.NewGuid().ToString();
            EditedFiles.Add(fileName);
            _chophelper.Chop(_streams.Dequeue(), fileName, _trimFrom, _trimTo, _maxlen);
        }

        /// <summary>
        /// Same sequence using the shared slide helper; Mode tells its handler to continue with
        /// titles.
        /// </summary>
        public void AddTitles(string[] files, string image)
        {
            Progress = 0;
            Mode = EditMode.AddTitles;

            _files = files;
            _slide = image;
            _filePercentage = 0;
            EditedFiles = new List<string>();
            _streams = new Queue<string>(_files.Length);
            foreach (var file in _files)
            {
                _streams.Enqueue(file);
            }
            string fileName = Guid.NewGuid().ToString();
            EditedFiles.Add(fileName);
            _slidehelper.AddTitles(_streams.Dequeue(), fileName, _slide);
        }

        /// <summary>
        /// Same as AddTitles, except that Mode tells the slide handler to continue with credits.
        /// </summary>
        public void AddCredits(string[] files, string image)
        {
            Progress = 0;
            Mode = EditMode.AddCredits;

            _files = files;
            _slide = image;
            _filePercentage = 0;
            EditedFiles = new List<string>();
            _streams = new Queue<string>(_files.Length);
            foreach (var file in _files)
            {
                _streams.Enqueue(file);
            }
            string fileName = Guid.NewGuid().ToString();
            EditedFiles.Add(fileName);
            _slidehelper.AddCredits(_streams.Dequeue(), fileName, _slide);
        }

        /// <summary>
        /// Overall batch percentage, from 0 to 100.
        /// </summary>
        public int Progress { get; set; }

        public EditMode Mode { get; private set; }

        public List<string> EditedFiles { get; private set; }

        /// <summary>
        /// One helper per edit kind. Each handler in the constructor only ever drives its own
        /// helper.
        /// </summary>
        private readonly EditSingleMedia _trimhelper;
        private readonly EditSingleMedia _chophelper;
        private readonly EditSingleMedia _slidehelper;

        /// <summary>
        /// Inputs not yet started. _files keeps the full list for the percentage math.
        /// </summary>
        private Queue<string> _streams;
        private string[] _files;
        private string _slide;
        private int _trimFrom;
        private int _trimTo;
        private int _maxlen;
    }
}
