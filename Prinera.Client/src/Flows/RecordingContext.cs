/*
 * State shared by the steps of a flow. MultiVideoFlow reads Session and IsRecordingComplete and
 * fills Metadata, which EditFlowItem may replace with the edited metadata.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Prinera.Client.ViewModel.MultiVideo;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.Flows
{
    public class RecordingContext
    {
        public RecordingSession Session { get; set; }

        public IEnumerable<ImageSource> Screenshots { get; set; }

        public bool IsRecordingComplete { get; set; }

        public RecordingSessionMetadata Metadata { get; set; }
    }
}
