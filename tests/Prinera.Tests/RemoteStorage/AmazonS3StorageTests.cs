/*
 * Tests AmazonS3Storage against a local S3 endpoint read from App.config. Each test creates a
 * fresh bucket through a raw AmazonS3Client with fixed test credentials and path-style addressing.
 * It then acts through AmazonS3Storage and checks the outcome through the raw client, or through
 * the storage itself. The static ServiceUrl initializer runs LocalS3 once, copying the endpoint
 * into the storage assembly's settings before any storage object is built.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using Prinera.RemoteStorage;
using Xunit;

namespace Prinera.Tests.RemoteStorage
{
    /// <summary>
    /// Runs against the local S3 (moto) at the address this project's App.config gives 007's RemoteStorageServiceUrl setting.
    /// </summary>
    public class AmazonS3StorageTests
    {
        private static readonly string ServiceUrl = LocalS3();
        /// <summary>
        /// Twelve lowercase hex digits keep each test's bucket name unique and within S3's
        /// lowercase naming rules.
        /// </summary>
        private readonly string _bucket = "prinera-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// Path-style addressing puts the bucket in the URL path instead of the host name, which a
        /// local endpoint reached by address needs.
        /// </summary>
        private readonly AmazonS3Client _s3 = new AmazonS3Client("test", "test", new AmazonS3Config { ServiceURL = ServiceUrl, ForcePathStyle = true });
        private readonly AmazonS3Storage _storage;

        public AmazonS3StorageTests()
        {
            // The bucket must exist before the storage object that targets it is created.
            _s3.PutBucket(_bucket);
            _storage = new AmazonS3Storage(_bucket);
        }

        /// <summary>Mono's settings provider reads the configuration of the entry assembly, which a test run lacks, so the address is handed to 007's settings here.</summary>
        private static string LocalS3()
        {
            // Reads the raw XML text of the RemoteStorageServiceUrl entry from this project's
            // applicationSettings section.
            string url = ((ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/Prinera.RemoteStorage.Properties.Settings")).Settings.Get("RemoteStorageServiceUrl").Value.ValueXml.InnerText;
            // Fetches Settings.Default from the storage assembly by reflection and overwrites its
            // indexer value, so AmazonS3Storage picks up the local address.
            var settings = (ApplicationSettingsBase)Type.GetType("Prinera.RemoteStorage.Properties.Settings, Prinera.RemoteStorage").GetProperty("Default").GetValue(null);
            settings["RemoteStorageServiceUrl"] = url;
            return url;
        }

        /// <summary>
        /// The size passed is the UTF-8 byte count, which matches the stream's length. Permission
        /// defaults to NoAccess.
        /// </summary>
        private void Store(string key, string content, RemoteStoragePermission access = RemoteStoragePermission.NoAccess)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(content);
            _storage.StoreMedia(new MemoryStream(bytes), bytes.Length, key, access);
        }

        [Fact]
        public void StoredMediaReadsBack()
        {
            Store("user1/clip.mp4", "recorded media", RemoteStoragePermission.ReadOnly);

            using (var reader = new StreamReader(_storage.RetrieveMedia("user1/clip.mp4")))
                Assert.Equal("recorded media", reader.ReadToEnd());
        }

        [Fact]
        public void ReadAndWriteStoresWithACannedAclS3Accepts()
        {
            Store("shared.mp4", "x", RemoteStoragePermission.ReadAndWrite);

            var grants = _s3.GetACL(new GetACLRequest { BucketName = _bucket, Key = "shared.mp4" }).AccessControlList.Grants;
            // The ReadAndWrite permission is expected to show up as a grant to the global AllUsers
            // group.
            Assert.Contains(grants, g => g.Grantee.URI == "http://acs.amazonaws.com/groups/global/AllUsers");
        }

        [Fact]
        public void ListFolderContentsFollowsPagesAndSkipsEmptyAndNestedObjects()
        {
            // 1001 keys is one more than the 1000 an S3 listing returns per page, so a correct
            // listing has to fetch a second page. Eight parallel uploads shorten setup.
            Parallel.For(0, 1001, new ParallelOptions { MaxDegreeOfParallelism = 8 },
                i => _s3.PutObject(new PutObjectRequest { BucketName = _bucket, Key = "slides/" + i + ".png", ContentBody = "slide" + i }));
            // The empty object and the nested key must both be left out, which is why exactly 1001
            // entries are expected.
            _s3.PutObject(new PutObjectRequest { BucketName = _bucket, Key = "slides/empty", ContentBody = "" });
            Store("slides/deeper/1.png", "nested");

            var listed = _storage.ListFolderContents("slides/");

            Assert.Equal(1001, listed.Count);
            // "slide1000" is 9 bytes. The URI uses the bucket's s3.amazonaws.com host, not the
            // local endpoint.
            Assert.Contains(listed, f => f.MediaFilePathOrUri == "https://" + _bucket + ".s3.amazonaws.com/slides/1000.png" && f.FileSizeBytes == 9);
        }

        [Fact]
        public void MediaInfoGivesSizeAndUnquotedMd5()
        {
            Store("clip.mp4", "twelve bytes");

            MediaStorageFileInfo info = _storage.GetMediaInfo("clip.mp4");

            // Lowercase hex MD5 with dashes removed, compared with the storage's hash, which is
            // expected to carry no quotes.
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("twelve bytes"))).Replace("-", "").ToLower();
            Assert.Equal(12, info.FileSizeBytes);
            Assert.Equal(md5, info.Md5Hash);
            Assert.Equal("https://" + _bucket + ".s3.amazonaws.com/clip.mp4", info.MediaFilePathOrUri);
        }

        [Fact]
        public void CreateFolderStoresAnEmptyObjectUnderANewGuid()
        {
            Guid folder = _storage.CreateFolder();

            Assert.NotEqual(Guid.Empty, folder);
            // The folder is an object keyed by the GUID string with a size of 0.
            Assert.Equal(0, _storage.GetMediaInfo(folder.ToString()).FileSizeBytes);
        }

        [Fact]
        public void CreateFolderReturnsEmptyGuidWhenTheBucketIsMissing()
        {
            // A bucket that does not exist gives Guid.Empty rather than an exception.
            Assert.Equal(Guid.Empty, new AmazonS3Storage(_bucket + "-missing").CreateFolder());
        }

        [Fact]
        public void StorageUsedAddsUpTheFolderButNotNestedFolders()
        {
            Store("user1/a.mp4", "12345");
            Store("user1/b.mp4", "123");
            Store("user1/sub/c.mp4", "1234567");
            Store("user10/d.mp4", "1234567");

            // 5 + 3 = 8. The file under sub/ is excluded as nested, and user10 is excluded
            // although its key also starts with "user1".
            Assert.Equal(8, _storage.StorageUsed("user1"));
        }

        [Fact]
        public void RemoveMediaDeletesThumbnailAndScrubbergramOnly()
        {
            Store("clip.mp4", "media");
            Store("clip.mp4.thumbnail", "thumb");
            Store("clip.mp4.scrubbergram", "strip");

            _storage.RemoveMedia("clip.mp4");

            // After removal only clip.mp4 itself is expected to remain; its .thumbnail and
            // .scrubbergram companions are gone.
            Assert.Equal(new[] { "clip.mp4" }, _s3.ListObjects(_bucket).S3Objects.Select(o => o.Key));
        }

        [Fact]
        public void MissingObjectThrowsNotFound()
        {
            // Errors from S3 reach the caller as AmazonS3Exception with a 404 status.
            var error = Assert.Throws<AmazonS3Exception>(() => _storage.GetMediaInfo("no/such.mp4"));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, error.StatusCode);
        }
    }
}
