/*
 * A lazily created single instance that wraps the resolved uploader and keeps the saved list of
 * pending session IDs in step with it. Construction initializes the uploader and queues again each
 * listed session whose metadata file still exists, dropping the rest. Each change to the list runs
 * under one lock, replaces the array and saves it at once.
 */
using System;
using System.IO;
using System.Linq;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces.MediaUploads;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.Model.Upload
{
    /// <summary>
    /// The client's one handle on the partner's uploader. Every session handed to it stays in
    /// PendingUploads until it is removed as successful or aborted, and sessions left there by an
    /// earlier run are handed to the uploader again on first use.
    /// </summary>
    public class UploadManager
    {
        /// <summary>
        /// Lazy in its default mode is thread-safe, so the constructor runs once, on the first use
        /// of Instance.
        /// </summary>
        private static readonly Lazy<UploadManager> _instance = new Lazy<UploadManager>(() => new UploadManager());
        private readonly object _sync = new object();
        private readonly IUploader _uploader;

        public static UploadManager Instance => _instance.Value;

        private UploadManager()
        {
            _uploader = AppComposer.Resolve<IUploader>();
            _uploader.Init();
            foreach (var session in PendingUploads.Instance.Sessions ?? new string[0])
            {
                // This is the file MultiVideoFlow saves for each completed session.
                var file = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), session + ".xml");
                if (File.Exists(file))
                {
                    _uploader.Upload(RecordingSessionMetadata.LoadFromFile<RecordingSessionMetadata>(file));
                }
                else
                {
                    // SetPending assigns a new array, so the loop over the array read above
                    // carries on unaffected.
                    SetPending(session, false);
                }
            }
        }

        public void Upload(RecordingSessionMetadata metadata)
        {
            // Recorded before the upload starts, so a run that ends mid-upload leaves the session
            // for the next start.
            SetPending(metadata.SessionID, true);
            _uploader.Upload(metadata);
        }

        public UploadProgress[] GetAllProgress() => _uploader.GetAllProgress();

        public UploadProgress GetProgress(string session) => _uploader.GetProgress(session);

        public bool IsUploading(string session) => _uploader.IsUploading(session);

        public string[] OnGoingUploads() => _uploader.OnGoingUploads();

        public void Abort(string session)
        {
            _uploader.Abort(session);
            SetPending(session, false);
        }

        public void RemoveSuccessful(string session)
        {
            _uploader.RemoveSuccessful(session);
            // The session leaves the list even when the uploader kept it because its result was
            // not Success.
            SetPending(session, false);
        }

        private void SetPending(string session, bool pending)
        {
            lock (_sync)
            {
                // Removing the session first keeps it listed at most once, and adding puts it
                // last, so ["a","b"] with a set pending becomes ["b","a"].
                var sessions = (PendingUploads.Instance.Sessions ?? new string[0]).Where(s => s != session);
                PendingUploads.Instance.Sessions = (pending ? sessions.Concat(new[] { session }) : sessions).ToArray();
                PendingUploads.Instance.Save();
            }
        }
    }
}
