/*
 * Drives four steps that share one RecordingContext. _active holds the steps now showing and _used
 * holds every step ever shown, so End can hide the first set and clean up all of the second.
 * Cancelling any step ends the flow without metadata. When the options step completes, either the
 * recording is already complete and the flow ends, or the controller is shown with the countdown
 * over it. The countdown's completion starts recording, and the controller's completion ends the
 * flow. A completed flow turns RecordingContext.Session into session metadata, saves it as XML and
 * raises FlowCompleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prinera.Client.Flows.MultVideo.FlowItems;
using Prinera.Contracts;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.Flows.MultVideo
{
    /// <summary>
    /// Screenshots, then the recording options, then the countdown beside the screen-cam
    /// controller, which records until saved; the saved session ends in RecordingContext.Metadata.
    /// </summary>
    public class MultiVideoFlow
    {
        private readonly ScreenshotItem _screenshot = new ScreenshotItem();
        private readonly RecordingOptionsItem _options = new RecordingOptionsItem();
        private readonly RecordingCountdownItem _countdown = new RecordingCountdownItem();
        private readonly ScreenCamControllerItem _controller = new ScreenCamControllerItem();
        private readonly List<IRecordingFlowItem<RecordingContext>> _active = new List<IRecordingFlowItem<RecordingContext>>();
        private readonly List<IRecordingFlowItem<RecordingContext>> _used = new List<IRecordingFlowItem<RecordingContext>>();

        public MultiVideoFlow()
        {
            RecordingContext = new RecordingContext();
        }

        public RecordingContext RecordingContext { get; private set; }

        public event EventHandler FlowCompleted;

        public event EventHandler FlowCancelled;

        public void BeginFlow()
        {
            // Handlers are added on every call, so BeginFlow runs once per flow.
            foreach (var item in new IRecordingFlowItem<RecordingContext>[] { _screenshot, _options, _countdown, _controller })
            {
                item.RecordingContext = RecordingContext;
                item.FlowItemCancelled += (sender, args) => End(false);
            }
            _screenshot.FlowItemCompleted += (sender, args) => Next(_screenshot, _options);
            _options.FlowItemCompleted += (sender, args) =>
            {
                if (RecordingContext.IsRecordingComplete)
                {
                    End(true);
                    return;
                }
                // The controller is shown before the countdown, so both are active while the
                // countdown runs.
                Next(_options, _controller);
                Activate(_countdown);
            };
            _countdown.FlowItemCompleted += (sender, args) =>
            {
                // The countdown is hidden before recording starts.
                DeActivate(_countdown);
                _controller.StartRecording();
            };
            _controller.FlowItemCompleted += (sender, args) => End(true);
            Activate(_screenshot);
        }

        private void Next(IRecordingFlowItem<RecordingContext> current, IRecordingFlowItem<RecordingContext> next)
        {
            DeActivate(current);
            Activate(next);
        }

        private void Activate(IRecordingFlowItem<RecordingContext> item)
        {
            _active.Add(item);
            // _used keeps each step once, so Cleanup runs once per step.
            if (!_used.Contains(item))
            {
                _used.Add(item);
            }
            item.Activate();
        }

        private void DeActivate(IRecordingFlowItem<RecordingContext> item)
        {
            _active.Remove(item);
            item.DeActivate();
        }

        private void End(bool completed)
        {
            // A copy is needed, since DeActivate removes items from _active during the loop.
            foreach (var item in _active.ToList())
            {
                DeActivate(item);
            }
            foreach (var item in _used)
            {
                item.Cleanup();
            }
            if (!completed)
            {
                FlowCancelled?.Invoke(this, EventArgs.Empty);
                return;
            }
            // A completed flow needs a step to have set Session; its ID names both the metadata
            // file and the folder in each recording's RelativePath.
            var session = RecordingContext.Session;
            // The title is the media type, a dash and the capture time on a 12-hour clock without
            // AM or PM. For session S, a recording whose output file is cam1.mp4 gets the
            // RelativePath S\cam1.mp4.
            RecordingContext.Metadata = new RecordingSessionMetadata
            {
                SessionID = session.Session,
                Title = MediaType.MultiVideo + " - " + DateTime.Now.ToString("yyyy MMM dd hh:mm:ss"),
                MetadataVersion = 1,
                CapturedOn = DateTime.Now,
                LastModified = DateTime.Now,
                Duration = session.Duration.TotalSeconds,
                Recordings = session.Recordings.Select(x => new RecordingSessionMedia
                {
                    ID = x.RecordingID,
                    DeviceName = x.DeviceName,
                    MediaType = x.MediaType,
                    UploadState = UploadState.NotUploaded,
                    RelativePath = Path.Combine(session.Session, Path.GetFileName(x.OutputFile)),
                }).ToArray(),
                ClientData = new RecordingSessionClientMetaData { IsEdited = false }
            };
            // Written as the SessionID plus .xml under MEDIA_STORAGE_LOCATION, which is the file
            // UploadManager reloads for pending uploads.
            RecordingSessionMetadata.SaveToFile(RecordingContext.Metadata, Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), session.Session + ".xml"));
            // Raised only after the file is saved.
            FlowCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
