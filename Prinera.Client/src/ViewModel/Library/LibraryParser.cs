/*
 * Reads every XML file directly inside one folder as recording-session metadata and raises a
 * progress event for each file that parses. Parsing and the event calls happen synchronously on
 * the caller's thread, in the order Directory.GetFiles returns the files.
 */
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Metadata;
using System;
using System.IO;
using Prinera.UI.Core;
using Prinera.UI.Core.MediaManager;
using System.ComponentModel;

namespace Prinera.Client.ViewModel.Library
{
    public class LibraryParser
    {
        public event EventHandler<ProgressChangedEventArgs> GetMetadatafilesProgressChanged;

        protected void OnGetMetadatafilesProgressChanged(ProgressChangedEventArgs e)
        {
            // The delegate is copied to a local first, so a handler that unsubscribes between the
            // null check and the call cannot leave a null to invoke.
            var handler = GetMetadatafilesProgressChanged;
            if (handler != null) handler(this, e);
        }

        public void ParseFolder(string directory)
        {
            ILogger _logger = AppComposer.Resolve<ILogger>();

            MediaMetadataFileReader<RecordingSessionMetadata> reader = new MediaMetadataFileReader<Contracts.Metadata.RecordingSessionMetadata>();
            // Only the top folder is searched; subfolders are not scanned.
            var metadataFiles = Directory.GetFiles(directory, "*.xml");
            for (int i = 0; i < metadataFiles.Length; i++)
            {
                var serialized = reader.ParseFile(metadataFiles[i]);
                // A file that parses to null raises no event. The event's percentage slot still
                // carries the loop index, so with three files where the second fails, subscribers
                // see 0 and 2.
                if (serialized != null)
                    OnGetMetadatafilesProgressChanged(new ProgressChangedEventArgs(i, serialized));
            }
        }
    }
}
