using System;
using System.IO;

namespace Prinera.ClientServerShared.Utilities
{
    /// <summary>
    /// This is an event args class. It puts the progress info 
    /// for an  i/o activity ...  currently (can be used in future) 
    /// </summary>
    public class FileStreamWithProgressEventArgs : EventArgs
    {
        public FileStreamWithProgressEventArgs(int progressPct)
        {
            ProgressPct = progressPct;
        }

        public int ProgressPct { get; set; }
        public long BytesProcessed { get; set; }
    }

    /// <summary>
    /// This class is a wrapper around a file stream that notifies the user the progress of 
    /// i/o events through an event ... FileIOProgress
    /// </summary>
    public class FileStreamWithProgress : FileStream
    {
        /// <summary>
        /// Raised after every Read with cumulative progress.
        /// </summary>
        public EventHandler<FileStreamWithProgressEventArgs> FileIOProgress;

        private long bytesReadSofar = 0;

        public FileStreamWithProgress(string filePath, FileMode fileMode)
            : base(filePath, fileMode, FileAccess.Read)
        {
            bytesReadSofar = 0;
       }

        /// <summary>
        /// Every Read raises the event, including the final one that returns 0 at end of file.
        /// </summary>
        public override int Read(byte[] array, int offset, int count)
        {
            int amountRead = base.Read(array, offset, count);

            var evArg = new FileStreamWithProgressEventArgs(ComputeProgress(amountRead));
            // Set after ComputeProgress, so it includes this read's bytes.
            evArg.BytesProcessed = bytesReadSofar;
            OnFileIOProgress(evArg);

            return amountRead;
        }

        private int ComputeProgress(long amountReadBytes)
        {
            // Counts bytes read, not position. Seeking does not adjust it, hence the clamp to 100.
            bytesReadSofar += amountReadBytes;
            if (Length == 0)
            {
                // An empty file reports 100 and never divides by zero.
                return 100;
            }

            // For example, 250 of 1000 bytes gives 25.
            var pct = (int)(((double)bytesReadSofar / Length) * 100);
            return pct <= 100 ? pct : 100;
        }

        /// <summary>
        /// This is the driver of the event
        /// </summary>
        /// <param name="evArg"></param>
        protected void OnFileIOProgress(FileStreamWithProgressEventArgs evArg)
        {
            if (FileIOProgress != null)
            {
                FileIOProgress(this, evArg);
            }

        }
    }
}
