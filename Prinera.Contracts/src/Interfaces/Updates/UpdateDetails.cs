/*
 * Describes one available update: operating system, a version split into three strings, download
 * URL, a hash string, and the folder and file name for the local copy.
 */
using System;
using Prinera.Contracts.Interfaces.Authentication;
using System.Windows.Threading;

namespace Prinera.Contracts.Interfaces.Updates
{
    public class UpdateDetails
    {
        public string OperatingSystem { get; set; }
        public string MajorVersion { get; set; }
        public string MinorVersion { get; set; }
        public string BuildVersion { get; set; }
        public string Url { get; set; }
        public string Hash { get; set; }
        public string DownloadFolder { get; set; }
        public string LocalFilename { get; set; }
    }
}
