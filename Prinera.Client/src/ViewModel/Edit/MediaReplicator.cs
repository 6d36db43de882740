/*
 * Duplicates a recording session under a new ID. The session's folder beneath the
 * MEDIA_STORAGE_LOCATION setting is copied to a folder named by the new ID, and a metadata copy is
 * returned whose recordings point into it. StageDirectory first clears any existing target through
 * DiretorySafeDelete's retry loop, then DirectoryCopy copies files and subfolders recursively.
 * ReplaceMediaMetadata renames a recording's ID and file name in place.
 */
using Prinera.Contracts;
using Prinera.Contracts.Metadata;
using System;
using System.IO;
using System.Threading;

namespace Prinera.Client.ViewModel.Edit
{
    public class MediaReplicator
    {
        public static RecordingSessionMetadata StageMedia(RecordingSessionMetadata original, string newID)
        {
            var replica = original.CreateCopy();
            replica.SessionID = newID;
            // create a new directory for this session and copy all media there
            StageDirectory(
                            Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), original.SessionID),
                            Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), replica.SessionID)
                          );

            // update the replica metadata
            foreach (var item in replica.Recordings)
            {
                // Example: new session "S2" and recording ID "r1" give "S2\r1.mp4" for a video and
                // "S2\r1" for a presentation folder; this runs even when the source folder did not
                // exist.
                item.RelativePath = Path.Combine(replica.SessionID, 
                                                 item.MediaType == MediaType.Presentation ?
                                                 item.ID :
                                                 item.ID + ".mp4");
            }

            return replica;
        }

        private static void StageDirectory(string src, string dest)
        {
            if(Directory.Exists(src))
            {
                if( Directory.Exists(dest) )
                {
                    // With interval 2000 and attempts 5 the delete is tried up to six times, two
                    // seconds apart.
                    DiretorySafeDelete(dest, 2000, 5);
                }

                // If every delete attempt failed, dest still exists; the copy then overwrites
                // same-named files and leaves any others in place.
                if(!Directory.Exists(dest))
                {
                    Directory.CreateDirectory(dest);
                }
                
                 DirectoryCopy(src, dest);
            }
        }

        public static void DirectoryCopy(string sourceDirName, string destDirName)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // This clears the read-only attribute on the source file itself, so the copy,
                // which carries the source's attributes, is not read-only and can later be
                // overwritten or deleted.
                file.IsReadOnly = false;
                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath);
            }
        }

        /// <summary>
        /// Tries attempts + 1 times, sleeping interval milliseconds after each failure; with the
        /// defaults it tries once. When all tries fail it returns without throwing, so the
        /// directory may still exist afterwards.
        /// </summary>
        public static void DiretorySafeDelete(string dir, int interval = 0, int attempts = 0 )
        {
            bool succeeded = false;
            while( false == succeeded && attempts >= 0 )
            {
                try
                {
                    if(Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                    succeeded = true;
                }
                catch(Exception )
                {
                    attempts--;
                    Thread.Sleep(interval);
                }
            }
        }

        public static void ReplaceMediaMetadata(RecordingSessionMetadata metadata, string id, string newID)
        {
            for (int i = 0; i < metadata.Recordings.Length; i++)
            {
                if (metadata.Recordings[i].ID == id)
                {
                    // update the metadata for new recording
                    metadata.Recordings[i].ID = newID;
                    // Example: RelativePath "S2\r1.mp4" with newID "r9" becomes "S2\r9.mp4"; every
                    // entry whose ID matches is changed, not only the first.
                    metadata.Recordings[i].RelativePath = Path.Combine(Path.GetDirectoryName(metadata.Recordings[i].RelativePath), newID + Path.GetExtension(metadata.Recordings[i].RelativePath));
                }
            }
        }
    }
}
