/*
 * Snapshot of one upload's state: bytes sent out of the total, start time, estimated time left,
 * speed, an integer Progress value, session, error text and result.
 */
using Prinera.Contracts.Interfaces.Authentication;
using System.Windows.Threading;
using System;

namespace Prinera.Contracts.Interfaces.MediaUploads
{
    public class UploadProgress
    {
        public long BytesUploaded { get; set; }
        
        public long TotalBytes { get; set; }
        
        public DateTime StartTimestamp { get; set; }

        /// <summary>
        /// Only EstimatedTimeLeft, UploadSpeed and Progress are virtual, so a subclass can override
        /// these three.
        /// </summary>
        public virtual double EstimatedTimeLeft { get; set; }

        public virtual double UploadSpeed { get; set; }
        
        public virtual int Progress { get; set; }
        
        public string Session { get; set; }
        
        public string ErrorMessage { get; set; }

        public UploadResult Result { get; set; }
    }
}
