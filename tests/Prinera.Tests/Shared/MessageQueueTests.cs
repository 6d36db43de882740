using System;
using System.IO;
using System.Threading;
using Prinera.ClientServerShared.MediaService.MessageContracts;
using Prinera.ClientServerShared.ServiceClient.MediaTransferManager;
using Prinera.ClientServerShared.ServiceClient.Proxy;
using Prinera.ClientServerShared.Utilities;
using Xunit;

namespace Prinera.Tests.Shared
{
    public class MessageQueueTests
    {
        static MediaTransferOperationQueue QueueWithUpload(Guid mediaId, string mediaFile)
        {
            // The stream is given content so the reload test can show it is dropped: after
            // reloading, MediaStream is null while the id and file path come back.
            var request = new UploadMediaRequestMessage { MediaStream = new MemoryStream(new byte[] { 1, 2 }) };
            // The reload test expects GetMessageId to return this media id, so the item's message
            // id follows MediaDetails.MediaId.
            request.MediaDetails.MediaId = mediaId;
            var queue = new MediaTransferOperationQueue("MediaTransferQueue1");
            queue.Enqueue(new UploadMediaTransferQueueItem(new MediaTransferServiceProxyREST("http://127.0.0.1:" + LocalServer.FreePort()), request, mediaFile));
            return queue;
        }

        [Fact]
        public void PendingUploadIsSavedAndReloadedWithoutItsStream()
        {
            var mediaId = Guid.NewGuid();
            var file = Path.GetTempFileName();
            QueueWithUpload(mediaId, "clip.mp4").Save<MediaTransferOperationQueue>(file);

            // the director reloads its queues this way
            var reloaded = Serialization.DeSerializeXMLWithContractSerializer<MediaTransferOperationQueue>(File.ReadAllText(file));

            // Assert.Single fails unless exactly one message came back, and the cast fails unless
            // the concrete upload item type was restored.
            var item = (UploadMediaTransferQueueItem)Assert.Single(reloaded.Messages);
            Assert.Equal(mediaId, item.GetMessageId());
            Assert.Equal("clip.mp4", item.MediaFilePath);
            Assert.Null(item.UploadRequest.MediaStream);
            Assert.Equal("MediaTransferQueue1", reloaded.Name);
        }

        [Fact]
        public void RaisedLimitOfAnEmptyQueueSurvivesTheReload()
        {
            var file = Path.GetTempFileName();
            new MediaTransferOperationQueue("MediaTransferQueue2") { QueueSizeLimit = 510 }.Save<MediaTransferOperationQueue>(file);

            Assert.Equal(510, Serialization.DeSerializeXMLWithContractSerializer<MediaTransferOperationQueue>(File.ReadAllText(file)).QueueSizeLimit);
        }

        [Fact]
        public void UploadFailingItsLastAttemptLeavesTheQueueAndIsReported()
        {
            var queue = QueueWithUpload(Guid.NewGuid(), Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp4"));
            var reported = new ManualResetEvent(false);
            Exception failure = null;
            // The handler keeps the delivery exception and then signals the waiting test.
            queue.ItemMaxDeliveryAttemptsReachedEvent += (s, e) => { failure = e.DeliveryException; reported.Set(); };

            queue.Start();
            // Gives the queue up to 10 seconds to use up its attempts; the test fails if the event
            // never fires.
            Assert.True(reported.WaitOne(10000));
            queue.Stop(false);

            // A count of zero shows the failed item was removed rather than kept for another try.
            Assert.Equal(0, queue.QueueMessageCount);
            Assert.NotNull(failure);
        }
    }
}
