/*
 * Holds one library entry's session metadata and its upload progress for data binding; each setter
 * stores the value before raising notification, so handlers that read the property see the new
 * value.
 */
namespace Prinera.Client.ViewModel.Library
{
    using Base;
    using Prinera.Client.Properties;
    using Prinera.Contracts;
    using Prinera.Contracts.Interfaces;
    using Prinera.Contracts.Metadata;
    using Prinera.Contracts.Utilities;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Bindable row for one saved recording session in the library; each setter raises change
    /// notification under the property name.
    /// </summary>
    public class LibraryItemViewModel : ViewModelBase
    {
        private RecordingSessionMetadata _recordingInfo;
        /// <summary>
        /// Starts at the enum's default value until UploadStatus is first assigned.
        /// </summary>
        private UploadState _uploadStatus;
        private int _uploadPercentage;
        private bool _uploadError;
        private string _uploadTextInfo;
        public RecordingSessionMetadata RecordingInfo
        {
            get
            {
                return this._recordingInfo;
            }
            set
            {
                // There is no equality check, so assigning the same value again still raises a
                // notification.
                this._recordingInfo = value;
                // The name is a string literal, so renaming the property without changing this
                // string would leave bindings unnotified.
                base.FirePropertyChangedEvent("RecordingInfo");
            }
        }
        public UploadState UploadStatus
        {
            get
            {
                return this._uploadStatus;
            }
            set
            {
                this._uploadStatus = value;
                // UploadStatus, UploadPercentage, UploadError and UploadTextInfo are set
                // separately, so bindings may briefly see a mix of old and new values.
                base.FirePropertyChangedEvent("UploadStatus");
            }
        }
        public int UploadPercentage
        {
            get
            {
                return this._uploadPercentage;
            }
            set
            {
                // No range is enforced; any int, including values outside 0 to 100, is stored and
                // announced.
                this._uploadPercentage = value;
                base.FirePropertyChangedEvent("UploadPercentage");
            }
        }
        public bool UploadError
        {
            get
            {
                return this._uploadError;
            }
            set
            {
                this._uploadError = value;
                base.FirePropertyChangedEvent("UploadError");
            }
        }
        public string UploadTextInfo
        {
            get
            {
                return this._uploadTextInfo;
            }
            set
            {
                // Null is stored and announced like any other text.
                this._uploadTextInfo = value;
                base.FirePropertyChangedEvent("UploadTextInfo");
            }
        }
    }
}
