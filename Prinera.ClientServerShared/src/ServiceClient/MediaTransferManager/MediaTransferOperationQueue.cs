/*
 * Concrete queue type for media transfers, built on the generic client queue with
 * ServiceResponseMessage<MediaResponseMessage> responses; it is the type the director saves and
 * loads as XML. Before saving, it drops the media stream of each upload item.
 */
namespace Prinera.ClientServerShared.ServiceClient.MediaTransferManager
{
    using System.Runtime.Serialization;

    using Prinera.ClientServerShared.ServiceClient.MessageQueue;
    using Prinera.ClientServerShared.ServiceResponse;
    using Prinera.ClientServerShared.MediaService.MessageContracts;

    [DataContract(Namespace = "http://www.prinera.com/services/namespace/MediaTransferOperationQueue")]
    public class MediaTransferOperationQueue : ClientMessageQueueBase<ServiceResponseMessage<MediaResponseMessage>>
    {
        /// <summary>
        /// Gives an empty name; the director sets the name of every loaded queue itself.
        /// </summary>
        public MediaTransferOperationQueue()
            :base(string.Empty)
        {
            
        }

        public MediaTransferOperationQueue(string name)
            :base(name)
        {}

        /// <summary>
        /// Runs under the queue's lock from Save. The array from Messages holds the same item
        /// objects, so the streams are cleared on the live items, not just in the file.
        /// </summary>
        protected override void SaveInternal<TConcreteType>(string filePath)
        {
            // remove the streams so we don't serialize them along...
            // they're a total pain to serialize and we don't really want
            // them here...
            foreach (var item in this.Messages)
            {
                if (item is UploadMediaTransferQueueItem)
                {
                    ((UploadMediaTransferQueueItem)item).UploadRequest.MediaStream = null;
                }
            }

            base.SaveInternal<TConcreteType>(filePath);
        }
    }
}
