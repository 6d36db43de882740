using System;
using System.ComponentModel;
using System.Net;

namespace Prinera.Utilities.Networking.Downloader
{
    /// <summary>
    /// Downloads a URL into a file in the background; DownloadComplete tells how it ended, also to
    /// a handler added after the download has ended (callers subscribe after calling Download).
    /// </summary>
    public class WebDownloader
    {
        private readonly object _sync = new object();
        private string _targetFile;
        private DownloadCompleteEventArgs _result;
        private EventHandler<DownloadCompleteEventArgs> _downloadComplete;

        public event EventHandler<DownloadCompleteEventArgs> DownloadComplete
        {
            add
            {
                lock (_sync)
                {
                    _downloadComplete += value;
                    if (_result == null) return;
                }
                value(this, _result);
            }
            remove { lock (_sync) _downloadComplete -= value; }
        }

        public void Initialize(string targetFile)
        {
            _targetFile = targetFile;
        }

        /// <summary>
        /// Starts the download and returns at once.
        /// </summary>
        public void Download(string url)
        {
            var client = new WebClient();
            client.DownloadFileCompleted += OnDownloadFileCompleted;
            client.DownloadFileAsync(new Uri(url), _targetFile);
        }

        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            EventHandler<DownloadCompleteEventArgs> handler;
            lock (_sync)
            {
                _result = new DownloadCompleteEventArgs { IsDownloadComplete = !e.Cancelled && e.Error == null };
                handler = _downloadComplete;
            }
            if (handler != null)
            {
                handler(this, _result);
            }
        }
    }

    public class DownloadCompleteEventArgs : EventArgs
    {
        public bool IsDownloadComplete { get; set; }
    }
}
