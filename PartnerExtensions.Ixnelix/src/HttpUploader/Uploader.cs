/*
 * Runs each recording session's upload on its own long-running task and keeps every session, keyed
 * by session ID, in one static table that all instances share. Upload creates the entry with a
 * cancellation source and a progress record, then starts UploadHelper.UploadSession, whose return
 * value becomes the progress Result. The query methods read that Result: IsUploading and
 * OnGoingUploads count a session as running while Result is None, and RemoveSuccessful drops only
 * sessions whose Result is Success. Abort and Shutdown only signal cancellation, and the entries
 * stay in the table.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinera.Contracts.Interfaces.MediaUploads;
using Prinera.Contracts.Metadata;

namespace PartnerExtensions.Ixnelix.HttpUploader
{
    public class Uploader : IUploader
    {
        private class Session
        {
            public CancellationTokenSource Abort;
            public UploadProgress Progress;
            public Task Task;
        }

        // Static: the container hands out a new Uploader on every resolve.
        private static readonly ConcurrentDictionary<string, Session> Sessions = new ConcurrentDictionary<string, Session>();

        public void Init()
        {
        }

        public void Upload(RecordingSessionMetadata metadata)
        {
            var session = new Session
            {
                Abort = new CancellationTokenSource(),
                Progress = new UploadProgress { Session = metadata.SessionID, TotalBytes = metadata.GetSessionSize(), StartTimestamp = DateTime.Now }
            };
            // The session is stored before the task starts, so progress queries find it at once; a
            // second upload with the same ID replaces the entry.
            Sessions[metadata.SessionID] = session;
            session.Task = Task.Factory.StartNew(() => session.Progress.Result = UploadHelper.UploadSession(metadata, session.Abort.Token, session.Progress), TaskCreationOptions.LongRunning);
        }

        public UploadProgress[] GetAllProgress()
        {
            return Sessions.Values.Select(x => x.Progress).ToArray();
        }

        public UploadProgress GetProgress(string session)
        {
            Session s;
            // An unknown session gets a new progress record that carries only its ID, never null.
            return Sessions.TryGetValue(session, out s) ? s.Progress : new UploadProgress { Session = session };
        }

        public void Abort(string session)
        {
            Session s;
            if (Sessions.TryGetValue(session, out s)) s.Abort.Cancel();
        }

        public void RemoveSuccessful(string session)
        {
            Session s;
            if (Sessions.TryGetValue(session, out s) && s.Progress.Result == UploadResult.Success) Sessions.TryRemove(session, out s);
        }

        public bool IsUploading(string session)
        {
            Session s;
            return Sessions.TryGetValue(session, out s) && s.Progress.Result == UploadResult.None;
        }

        public string[] OnGoingUploads()
        {
            return Sessions.Keys.Where(IsUploading).ToArray();
        }

        public void Shutdown()
        {
            // Signals every session without waiting for its task to end.
            foreach (var s in Sessions.Values) s.Abort.Cancel();
        }
    }
}
