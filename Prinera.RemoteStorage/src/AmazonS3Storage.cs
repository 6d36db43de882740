using System;
using System.Collections.Generic;
using System.IO;
using Affirma.ThreeSharp;
using Affirma.ThreeSharp.Query;
using Amazon;
using Amazon.S3;
using Amazon.S3.Transfer;
using Amazon.S3.Model;
using Prinera.ClientServerShared.MediaService;
using Prinera.Utilities.General;


namespace Prinera.RemoteStorage
{
    /// <summary>
    /// Implements IRemoteStorage on one S3 bucket, set through BucketName. Initialize is called
    /// only by the constructors that take a bucket name, so an instance built with the
    /// parameterless constructor has no transfer utility and every storage call fails.
    /// </summary>
    public class AmazonS3Storage : IRemoteStorage
    {
        /// <summary>
        /// 86,400,000 ms is 24 hours, so one upload may run for a whole day before it times out.
        /// </summary>
        private const int _writeTimeoutMillisec = 86400000;
        /// <summary>
        /// {0} becomes the bucket name, and the object key is appended after the trailing slash to
        /// build a public URI.
        /// </summary>
        private const string awsS3UriRootFormat = @"https://{0}.s3.amazonaws.com/";

        private IThreeSharp _awsThreeSharpTransferAPI;
        private TransferUtility _awsTransferUtility;


        #region Properties

        public string BucketName { get; set; }
        public string AwsAccessKeyId { get; set; }
        public string AwsSecretAccessKeyId { get; set; }

        #endregion


        #region C'tor

        /// <summary>
        /// Sets only placeholder credentials and never calls Initialize. The other constructors
        /// chain here and then overwrite or keep these values.
        /// </summary>
        public AmazonS3Storage()
        {
            AwsAccessKeyId = "YOUR_AWS_ACCESS_KEY_ID";
            AwsSecretAccessKeyId = "YOUR_AWS_SECRET_ACCESS_KEY";
        }

        /// <summary>
        /// Connects with the placeholder credentials from the parameterless constructor, since no
        /// keys are passed in.
        /// </summary>
        public AmazonS3Storage(string bucketName) : this()
        {
            BucketName = bucketName;
            Initialize();
        }

        public AmazonS3Storage(string bucketName, string awsAccessKeyId, string awsSecretAccessKeyId) : this()
        {
            BucketName = bucketName;
            AwsAccessKeyId = awsAccessKeyId;
            AwsSecretAccessKeyId = awsSecretAccessKeyId;
            Initialize();
        }
        
        #endregion
        
        
        public void StoreMedia(System.IO.Stream inputStream, long streamLength, string remoteFileName, RemoteStoragePermission accessMode)
        {
            // The same 24-hour value is used for both the request timeout and the read/write
            // timeout.
            PutObjectRequest request = new PutObjectRequest() { BucketName = BucketName, Timeout = TimeSpan.FromMilliseconds(_writeTimeoutMillisec), Key = remoteFileName };
            switch (accessMode)
            {
                case RemoteStoragePermission.ReadOnly:
                    request.CannedACL = S3CannedACL.PublicRead;
                    break;
                case RemoteStoragePermission.ReadAndWrite:
                    request.CannedACL = S3CannedACL.PublicReadWrite;
                    break;
                // NoAccess sends no x-amz-acl header, so the bucket's default ACL applies.
                case RemoteStoragePermission.NoAccess:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("accessMode");
            }

            request.ReadWriteTimeout = TimeSpan.FromMilliseconds(_writeTimeoutMillisec);
            // The caller's stream is wrapped so that the SDK sees streamLength as Length. The
            // request body is only as correct as that number.
            request.InputStream = new SizableNetworkStream(inputStream, streamLength);
            _awsTransferUtility.S3Client.PutObject(request);
        }


        public void StoreMedia(Stream inputStream, Stream outputStream)
        {
            ArgumentHelper.CheckNotNull("inputStream", inputStream);
            ArgumentHelper.CheckNotNull("outputStream", outputStream);

            // This overload only validates its arguments and then always throws.
            throw new NotSupportedException();
        }


        public Stream RetrieveMedia(string remoteFileName)
        {
            Prinera.Utilities.General.ArgumentHelper.CheckNotNullOrEmpty("remoteFileName", remoteFileName);

            TransferUtilityOpenStreamRequest request = new TransferUtilityOpenStreamRequest() { BucketName = BucketName, Key = remoteFileName };
            return _awsTransferUtility.OpenStream(request);
        }


        public MediaStorageFileInfo GetMediaInfo(string remoteFileName)
        {
            GetObjectMetadataRequest request = new GetObjectMetadataRequest() { BucketName = BucketName, Key = remoteFileName };
            GetObjectMetadataResponse response = _awsTransferUtility.S3Client.GetObjectMetadata(request);

            // S3 returns the ETag in quotes, so one surrounding pair is stripped; for example
            // "\"ab12\"" becomes "ab12". The ETag matches the content MD5 only for simple,
            // non-multipart uploads.
            return new MediaStorageFileInfo()
            {
                FileSizeBytes = response.ContentLength,
                Md5Hash = (response.ETag.StartsWith("\"")) ? response.ETag.Substring(1, response.ETag.Length - 2) : response.ETag,
                MediaFilePathOrUri = string.Format(awsS3UriRootFormat, BucketName) + remoteFileName
            };
        }

        
        /// <summary>
        /// Returns a new GUID whose key now exists as an empty object in the bucket. On any failure
        /// it returns Guid.Empty instead of throwing.
        /// </summary>
        public Guid CreateFolder()
        {
            Guid folderGuid = Guid.NewGuid(); // The GUID we'll return if all goes well.

            try
            {
                // See this article's suggested method for creating folders:
                //
                // http://docs.amazonwebservices.com/AmazonS3/2006-03-01/dev/UsingMetadata.html
                // 
                // But:
                // 
                // CAVEAT -- Why we just create an empty object to create a folder, rather than a folder with contents:
                // As of this writing, the S3 console doesn't display non-empty folders (objects with Keys of the form
                // "FolderName/FileName" and with non-empty ContentLength). However, we need to list them, so we list the content of the bucket
                // and read paths up to end in slashes. This hack ensures that we have a method that will list all files and folders according
                // to http://docs.amazonwebservices.com/AmazonS3/2006-03-01/dev/ListingKeysHierarchy.html, and can still access the folders in the
                // console for everyday use.

                PutObjectRequest itemPut = new PutObjectRequest() { BucketName = BucketName, Key = folderGuid.ToString() };
                // An empty body gives a zero-length object, which ListFolderContents then skips
                // because of its Size filter.
                itemPut.InputStream = new MemoryStream();

                _awsTransferUtility.S3Client.PutObject(itemPut);
            }
            catch
            {
                folderGuid = Guid.Empty;
            }

            return folderGuid;
        }


        /// <summary>
        /// Lists the objects directly under folderPath. Because of the "/" delimiter, keys in
        /// deeper levels are grouped into common prefixes and not returned.
        /// </summary>
        public IList<MediaStorageFileInfo> ListFolderContents(string folderPath)
        {
            ArgumentHelper.CheckNotNullOrEmpty("folderPath", folderPath);

            ListObjectsRequest request = new ListObjectsRequest() { BucketName = BucketName, Prefix = folderPath, Delimiter = "/" };
            IList<MediaStorageFileInfo> mediaStorageFileInfoList = new List<MediaStorageFileInfo>();

            ListObjectsResponse response;
            do
            {
                response = _awsTransferUtility.S3Client.ListObjects(request);

                // Any zero-length object is dropped here, including folder markers and genuinely
                // empty files.
                foreach (S3Object eachObject in response.S3Objects)
                {
                    // If the name of the S3 object is the same as the name of the folder itself, don't add to the list.
                    // We may not want to copy zero-length objects here.
                    if (eachObject.Size > 0)
                    {
                        MediaStorageFileInfo mediaStorageFileInfo = new MediaStorageFileInfo();
                        mediaStorageFileInfo.FileSizeBytes = eachObject.Size;
                        // Unlike GetMediaInfo, this keeps the ETag exactly as S3 returns it,
                        // quotes included.
                        mediaStorageFileInfo.Md5Hash = eachObject.ETag;
                        mediaStorageFileInfo.MediaFilePathOrUri = string.Format(awsS3UriRootFormat, BucketName) + eachObject.Key;
                        mediaStorageFileInfoList.Add(mediaStorageFileInfo);
                    }
                }

                // Paging follows NextMarker until IsTruncated is false. A page can hold at most
                // 1000 keys.
                request.Marker = response.NextMarker;
            } while (response.IsTruncated);

            return mediaStorageFileInfoList;
        }


        /// <summary>
        /// Adds up the sizes of the objects directly under folderPath + "/". Objects in nested
        /// subfolders are not counted. If an S3 error occurs, the method returns the running total
        /// so far, or 0.
        /// </summary>
        public long StorageUsed(string folderPath)
        {
            long bytesUsed = 0;

            try
            {
                ListObjectsRequest request = new ListObjectsRequest()
                {
                    BucketName = BucketName,
                    Prefix = folderPath + "/",
                    Delimiter = "/"
                };

                ListObjectsResponse response;
                do
                {
                    response = _awsTransferUtility.S3Client.ListObjects(request);

                    foreach (S3Object eachObject in response.S3Objects)
                    {
                        bytesUsed += eachObject.Size;
                    }

                    request.Marker = response.NextMarker;
                } while (response.IsTruncated);
            }
            // If there was no folder found stepping via an exception step is necessary.
            // Throwing an exception is not preferrable here. However, S3 client frequently throws an exception when it can't find a folder onthe server.
            // This could be a bug. Until it is fixed we use the empty catch.
            catch (AmazonS3Exception)
            {
            }

            return bytesUsed;
        }


        /// <summary>
        /// Deletes only the thumbnail and scrubbergram objects that were generated for mediaPath,
        /// keyed as "&lt;mediaPath&gt;.&lt;flavor in lowercase&gt;". The media object itself is not
        /// deleted.
        /// </summary>
        public void RemoveMedia(string mediaPath)
        {
            // See: http://docs.amazonwebservices.com/AmazonS3/latest/dev/DeletingMultipleObjects.html
            DeleteObjectsRequest multiDeleteRequest = new DeleteObjectsRequest() { BucketName = BucketName };

            // Remove tool generated instances.
            multiDeleteRequest.AddKey(string.Format("{0}.{1}", mediaPath, MediaTypeFlavor.thumbnail.ToString().ToLower()));   // Remove the thumbnail.
            multiDeleteRequest.AddKey(string.Format("{0}.{1}", mediaPath, MediaTypeFlavor.scrubbergram.ToString().ToLower()));  // Remove the scrubber filmstrip.

            DeleteObjectsResponse multiDeleteResponse = _awsTransferUtility.S3Client.DeleteObjects(multiDeleteRequest);

            // A response that is not null is treated as success, so failures on individual keys
            // are not examined.
            if (null == multiDeleteResponse)
            {
                throw new Exception("RemoveMedia failed.");
            }
        }


        #region Private methods

        /// <summary>
        /// Builds two clients, a ThreeSharp client and an S3 client on the storage service URL setting (S3 over HTTPS by default),
        /// both using the current credential properties. The credentials have to be set before this runs.
        /// </summary>
        private void Initialize()
        {
            ThreeSharpConfig awsThreeSharpTransferAPIConfig = new ThreeSharpConfig();
            awsThreeSharpTransferAPIConfig.AwsAccessKeyID = AwsAccessKeyId;
            awsThreeSharpTransferAPIConfig.AwsSecretAccessKey = AwsSecretAccessKeyId;
            awsThreeSharpTransferAPIConfig.IsSecure = true;
            _awsThreeSharpTransferAPI = new ThreeSharpQuery(awsThreeSharpTransferAPIConfig);

            AmazonS3Config awsS3Config = new AmazonS3Config();
            awsS3Config.ServiceURL = Properties.Settings.Default.RemoteStorageServiceUrl;
            // The buffer is 32 KB.
            awsS3Config.BufferSize = 32768;

            AmazonS3Client awsS3Client = new AmazonS3Client(new Amazon.Runtime.BasicAWSCredentials(AwsAccessKeyId, AwsSecretAccessKeyId), awsS3Config);
            _awsTransferUtility = new TransferUtility(awsS3Client);
        }

        #endregion
    }
}
