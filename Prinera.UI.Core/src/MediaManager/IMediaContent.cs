using Prinera.Contracts.Metadata;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Media Content interface 
    /// Contains methods to implement Media Contents
    /// </summary>
    public interface IMediaContent
    {
        /// <summary>
        /// Gets or sets the Media file type
        /// </summary>
        MediaType MediaFileType { get; set; }

        /// <summary>
        /// Gets or sets the Media file title
        /// </summary>
        string MediaTitle { get; set; }

        /// <summary>
        /// Gets or sets the Media File
        /// </summary>
        string MediaFile { get; set; }

        /// <summary>
        /// Gets the path of Media Content as stored in server
        /// </summary>
        string MediaServerFile { get; }

        /// <summary>
        /// Gets or Sets Media upload status
        /// </summary>
        bool MediaUploaded { get; set; }
    }
}
