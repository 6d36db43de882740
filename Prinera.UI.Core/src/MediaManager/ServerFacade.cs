using System;
using System.IO;
using System.Net;
using Prinera.Utilities.General;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// Server facade API to provide required interface for Server interactions for Prinera Application.
    /// This Facade class will implement all necessary methods to interact with the server using the required protocol support.
    /// </summary>
    internal class ServerFacade : IMediaServer, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Gets the server location where the content is uploaded.
        /// </summary>
        public IMediaContent MediaContent
        {
            get { return this._mediaContent; }
        }

        /// <summary>
        /// Occurs when an asynchronous media upload operation completes.
        /// </summary>
        public event OnUploadFileCompletedEventHandler UploadFileCompleted;

        /// <summary>
        /// Occurs when progress is made during an upload operation.
        /// </summary>
        public event OnUploadProgressChangedEventHandler UploadProgressChanged;

        /// <summary>
        /// Uploads media content using the server.
        /// </summary>
        /// <param name="serverUri">Sever Uri where the content of passed as a parameter will be uploaded</param>
        /// <param name="mediaContent">Media Content to be uploaded</param>
        /// <returns></returns>
        public bool UploadMedia(string serverUri, IMediaContent mediaContent)
        {
            // This always returns false, because the upload only starts here; the result comes
            // through UploadFileCompleted.
            bool returnValue = false;

            if (_webClient == null)
            {
                _webClient = new WebClient();
                // Handlers are added once per client, which is disposed after every completion.
                _webClient.UploadProgressChanged += this.FileUploadProgressChanged;
                _webClient.UploadFileCompleted += this.FileUploadCompleted;
                _webClient.Disposed += this.WebClientDisposed;
            }

            _webClient.Credentials = new NetworkCredential(Server_Default_LoginID, Server_Default_Password);
            this._mediaContent = mediaContent;
            
            Uri targetUri = new Uri(string.IsNullOrEmpty(serverUri)? Server_Default_Url : serverUri);
            // WebClient allows one pending operation; a second upload on the same instance while
            // one is running throws.
            _webClient.UploadFileAsync(targetUri, mediaContent.MediaFile);
            return returnValue;
        }

        /// <summary>
        /// Cancels Media upload to the server
        /// </summary>
        /// <returns></returns>
        public bool CancelMediaUpload()
        {
            bool returnValue = false;
            if (_webClient != null)
            {
                // Cancelling still raises UploadFileCompleted, with Cancelled set to true.
                _webClient.CancelAsync();
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Disposes the Server Facade
        /// </summary>
        public void Dispose()
        {
            if (_webClient != null)
            {
                _webClient.Dispose();
                _webClient = null;
            }
        }

        /// <summary>
        /// Invokes the file upload client complete event
        /// </summary>
        /// <param name="sender">Object to be sent</param>
        /// <param name="e">Event Arguments to be raised</param>
        private void FileUploadCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            // Update Media Content
            if (e.Error == null && this._mediaContent != null)
            {
                ((MediaContent)this._mediaContent).SetMediaServerFileLink = Server_Default_Filepath_Url + Path.GetFileName(this._mediaContent.MediaFile);
            }
            // The sender is the client that ran the upload; _webClient is null once it is disposed.
            ((WebClient)sender).UploadProgressChanged -= this.FileUploadProgressChanged;
            ((WebClient)sender).UploadFileCompleted -= this.FileUploadCompleted;

            // Raise event to client
            if (this.UploadFileCompleted != null)
            {
                // The content is not passed on, so MediaContent on these args is null, and
                // listeners must read it from the facade.
                this.UploadFileCompleted(this, new ServerUploadFileCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
            // The client is disposed after every completion, so the next UploadMedia creates a new
            // WebClient.
            this.Dispose();
        }

        /// <summary>
        /// Invokes the file upload changed event
        /// </summary>
        /// <param name="sender">Object to be sent</param>
        /// <param name="e">Event Arguments to be raised</param>
        private void FileUploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            if (this.UploadProgressChanged != null)
            {
                this.UploadProgressChanged(this, new ServerUploadProgressChangedEventArgs(e.ProgressPercentage, e.UserState));
            }
        }

        private void WebClientDisposed(object sender, EventArgs e)
        {
            // This keeps the field null after disposal, so later calls recreate the client instead
            // of using a disposed one.
            this._webClient = null;
        }
        #endregion

        #region Private Declarations

        private WebClient _webClient;
        private IMediaContent _mediaContent;
        /// <summary>
        /// These values are read from ClientFacade once per facade instance.
        /// </summary>
        private string Server_Default_Url = ClientFacade.GetConstantValue(InternalConstantsKey.ServerUrl);
        private string Server_Default_LoginID = ClientFacade.GetConstantValue(InternalConstantsKey.ServerLogin);
        private string Server_Default_Password = ClientFacade.GetConstantValue(InternalConstantsKey.ServerPassword);
        private string Server_Default_Filepath_Url = ClientFacade.GetConstantValue(InternalConstantsKey.ServerFilePath);

        #endregion

    }
}
