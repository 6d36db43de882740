/*
 * Defines the remote media store contract that AmazonS3Storage implements: storing and retrieving
 * streams, reading file metadata, listing and sizing folders, creating folders and removing media.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Prinera.RemoteStorage
{
    public interface IRemoteStorage
    {
        void StoreMedia(Stream inputStream, long streamLength, string remoteFileName, RemoteStoragePermission accessMode);
        void StoreMedia(Stream inputStream, Stream outputStream);
        Stream RetrieveMedia(string remoteFileName);
        MediaStorageFileInfo GetMediaInfo(string remoteFileName);
        IList<MediaStorageFileInfo> ListFolderContents(string folderPath);
        Guid CreateFolder();
        long StorageUsed(string folderPath);
        void RemoveMedia(string mediaPath);
    }
}
