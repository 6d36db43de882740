using System.Collections.Generic;
using System.Collections.Specialized;
using System;
using System.ComponentModel;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Media Metadata file reader interface
    /// Contains methods to implement Media file reader based on standard metadata formatted files
    /// </summary>
    public interface IMediaMetadataFileReader<T>
    {
        /// <summary>
        /// Gets or sets the Media folder location
        /// </summary>
        string MediaFolderLocation { get; set; }

        /// <summary>
        /// Gets a List of Media Metadata files from local media folder
        /// </summary>
        List<T> GetMetadatafiles(out NameValueCollection fileErrors);

        /// <summary>
        /// Used to parse the .xml metadata file
        /// </summary>
        T ParseFile(string file);

        /// <summary>
        /// Event invoking for progress changes
        /// </summary>
        event EventHandler<ProgressChangedEventArgs> GetMetadatafilesProgressChanged;
    }
}
