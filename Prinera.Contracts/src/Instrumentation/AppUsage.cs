/*
 * Plain serializable data classes for usage reporting: ApplicationInfo and UserInfo identify the
 * app instance and the user, while AppUsage gathers lists of recording, editing and upload
 * records. Each record class carries a VideoType string plus its own counts or outcome.
 */
using System;
using System.Collections.Generic;

namespace Prinera.Contracts.Instrumentation
{
    [Serializable]
    public class ApplicationInfo
    {
        public string AppID { get; set; } // Unique ID identifing each app instance on every client machine
        public string Partner { get; set; }
        public string Platform { get; set; } // Windows vs Linux vs Mac
    }

    [Serializable]
    public class UserInfo
    {
        public string Customer { get; set; }
        public string UserID { get; set; } // ID of the user logged in the machine - studio
    }

    [Serializable]
    public class AppUsage
    {
        public List<VideoUsage> Recordings { set; get; }

        public List<EditUsage> Edits { set; get; }

        public List<UploadUsage> Uploads { set; get; }

        /// <summary>
        /// The constructor starts all three lists empty so callers can Add records at once without
        /// null checks; a setter can still replace a list with null.
        /// </summary>
        public AppUsage()
        {
            this.Recordings = new List<VideoUsage>();
            this.Edits = new List<EditUsage>();
            this.Uploads = new List<UploadUsage>();
        }
    }

    [Serializable]
    public class VideoUsage
    {
        public string VideoType { get; set; }
        public int Duration { get; set; }
        public int Slides { get; set; }
        public int Streams { get; set; }
    }

    [Serializable]
    public class EditUsage
    {
        public string VideoType { get; set; }
        public int Trims { get; set; }
        public int Chops { get; set; }
        public int Titles { get; set; }
        public int Credits { get; set; }
    }

    [Serializable]
    public class UploadUsage
    {
        public string VideoType { get; set; }
        /// <summary>
        /// A long, so sizes beyond int.MaxValue fit.
        /// </summary>
        public long VideoSize { get; set; }
        public bool Success { get; set; }
    }
}
