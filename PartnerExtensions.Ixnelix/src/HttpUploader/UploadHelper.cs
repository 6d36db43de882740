/*
 * Uploads recorded media files to the Ixnelix service and builds media entries, slide cue points
 * and thumbnails from them. UploadFile registers an upload token and sends a file either in one
 * request or, from 16 MiB up, in 16 MiB chunks that UploadChunk retries, reporting progress
 * through reads of a ProgressMemStream. UploadVideo, UploadSlide and UploadVideoThumbail each call
 * UploadFile and then attach the returned token to a new entry, a slide thumbnail or a default
 * thumbnail. UploadSession drives a whole recording session: it refreshes credentials, checks the
 * license, rearranges video files on a background thread, uploads videos and then slides while
 * updating a shared UploadProgress, and deletes the entries it created if anything fails. Service
 * calls go through a KSManager, which builds a client from refreshed configuration and rebuilds it
 * after an hour.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.MediaUploads;
using Prinera.Contracts.Metadata;
using Prinera.Contracts.Utilities;
using Prinera.Utilities.PInvoke;
using Ixnelix;
using Microsoft.Practices.Unity;

namespace PartnerExtensions.Ixnelix.HttpUploader
{

    /// <summary>
    /// Static upload routines plus the nested helper types they use; apart from the chunk size
    /// constant it keeps no state between calls.
    /// </summary>
    public class UploadHelper
    {
        /// <summary>
        /// 16 MiB, which is 16,777,216 bytes. Shorter files go up in one request and longer ones
        /// are read in pieces of this size; a file of exactly this length takes the chunked path as
        /// a single chunk marked Final.
        /// </summary>
        private const int ChunkSize = 1024*1024*16;

        /// <summary>
        /// Returns the upload token id once all bytes are sent, or null when abortToken is
        /// cancelled by the end, even if every byte went out. A chunk that fails every attempt
        /// without cancellation throws. Disposing the BinaryReader also closes the stream it wraps,
        /// so the caller's stream is closed when this returns.
        /// </summary>
        public static string UploadFile(FileStream stream, CancellationToken abortToken, Action<UploadProgressEvent> onProgress)
        {
            var logger = DependencyInjector.Resolve<ILogger>();
            // A fresh manager per call, so the token and the data go through a client built from
            // freshly refreshed configuration.
            var manager = new KSManager { AbortToken = abortToken };

            // The token is registered with the file's size and bare file name before any bytes are
            // sent; every later upload call refers to its Id.
            var uploadToken = manager.Client.UploadTokenService.Add(new IxnelixUploadToken
            {
                FileSize = stream.Length,
                FileName = Path.GetFileName(stream.Name)
            });

            logger.Log("UploadFile:: Upload Token is " + uploadToken.Id);
            logger.Log("UploadFile:: Uploading file...");
            logger.Log("UploadFile:: File size is " + stream.Length);

            // Example: a 10 MiB file takes this branch, while a 40 MiB file takes the chunked
            // branch below.
            if (stream.Length < ChunkSize)
            {
                logger.Log("UploadFile:: File size is less. Not chunking");
                // if the length is less than chunk size don't chunk it
                stream.Seek(0, SeekOrigin.Begin);
                using (var br = new BinaryReader(stream))
                {
                    // The whole file is read into memory at once, which the size check above keeps
                    // below 16 MiB.
                    var chunk = br.ReadBytes((int) stream.Length);
                    var pStream = new ProgressMemStream(chunk);
                    // Each read by the upload call reports the memory stream's position, which
                    // here equals the bytes of the file consumed so far.
                    pStream.OnRead = e => onProgress.Invoke(new UploadProgressEvent {BytesUploaded = (int) pStream.Position});
                    // The single request uses the overload without resume, final or position
                    // arguments.
                    manager.Client.UploadTokenService.Upload(uploadToken.Id, pStream);
                }
            }
            else
            {
                logger.Log("UploadFile:: File size is > chunk size. Chunked upload will be used");
                using (var br = new BinaryReader(stream))
                {
                    // Bytes of chunks already sent; progress adds this to the read position within
                    // the current chunk.
                    var totalBytesUploaded = 0L;
                    // Chunk indices are one-based and appear only in UploadChunk's log lines.
                    var i = 1;
                    var done = false;

                    // Cancellation is checked only between chunks; a chunk already started
                    // finishes or fails inside UploadChunk. Example for 40 MiB: chunk 1 at offset
                    // 0 with Resume false, chunk 2 at 16,777,216 with Resume true, chunk 3 of 8
                    // MiB at 33,554,432 with Final true, then a zero-byte read ends the loop.
                    while (!abortToken.IsCancellationRequested && !done)
                    {
                        // Captured before the read, so it is this chunk's byte offset in the file,
                        // sent as Position and used to decide Resume.
                        var position = br.BaseStream.Position;
                        var chunk = br.ReadBytes(ChunkSize);

                        if (chunk.Length > 0)
                        {
                            // The first chunk starts a new upload and every later one resumes it.
                            // The chunk that reaches the end of the file is the last one; a read of
                            // zero bytes ends the loop without sending anything.
                            var data = new ChunkData
                            {
                                ChunkIndex = i,
                                Stream = new ProgressMemStream(chunk),
                                Position = position,
                                Resume = position != 0,
                                Final = br.BaseStream.Position == br.BaseStream.Length,
                            };

                            // update the progress when each chunk uploaded
                            data.Stream.OnRead = e => onProgress.Invoke(new UploadProgressEvent {BytesUploaded = (int) (totalBytesUploaded + data.Stream.Position)});

                            // Makes up to three attempts and records success in data.Uploaded
                            // instead of throwing.
                            UploadChunk(manager.Client, data, uploadToken.Id, abortToken);

                            // The chunk stream is disposed and cleared once the attempts are over;
                            // the Uploaded flag checked below stays valid.
                            data.Stream.Dispose();
                            data.Stream = null;

                            // A failed chunk aborts the whole upload with an exception unless
                            // cancellation explains it; on cancellation the loop simply ends and
                            // null is returned.
                            if (!data.Uploaded && !abortToken.IsCancellationRequested)
                            {
                                throw new Exception("ChunkedUploader:: Upload Failed");
                            }

                            // Counts the chunk's full length, so progress for the next chunk
                            // starts from its true offset in the file.
                            totalBytesUploaded += chunk.Length;
                            i++;
                        }
                        else
                        {
                            done = true;
                        }
                    }

                    // Logged also when the loop stopped because of cancellation.
                    logger.Log("ChunkedUploader:: File uploaded");
                }
            }

            return abortToken.IsCancellationRequested ? null : uploadToken.Id;
        }

        /// <summary>
        /// Sends one chunk, trying up to three times with no delay, and stops trying once
        /// chunk.Uploaded is set or stopToken is cancelled. Failures are logged, not thrown; the
        /// caller reads chunk.Uploaded to learn the outcome.
        /// </summary>
        public static void UploadChunk(IxnelixClient clientx, ChunkData chunk, string uploadToken, CancellationToken stopToken)
        {
            var logger = DependencyInjector.Resolve<ILogger>();

            // The counter is named success but counts attempts: iterations after a success or a
            // cancellation do nothing.
            for (var success = 0; success < 3; success++)
            {
                if (!chunk.Uploaded && !stopToken.IsCancellationRequested)
                {
                    try
                    {
                        logger.Log("ChunkedUploader:: Uploading Chunk #" + chunk.ChunkIndex + " Attempt #" + (success + 1));
                        // Every attempt sends the chunk from its start, whatever an earlier
                        // failed attempt read.
                        chunk.Stream.Position = 0;
                        // Resume, Final and Position tell the service where this chunk belongs
                        // within the file named by the token.
                        clientx.UploadTokenService.Upload(uploadToken, chunk.Stream, chunk.Resume, chunk.Final, chunk.Position);
                        // Set only after Upload returns without throwing, so an exception leaves
                        // the flag false and the next iteration tries again.
                        chunk.Uploaded = true;
                        logger.Log("ChunkedUploader:: Uploaded chunk #" + chunk.ChunkIndex);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError("ChunkedUploader:: Exception when uploading chunk #" + chunk.ChunkIndex + ": " + ex.Message, ex);
                    }
                }
            }

            // Cancellation is not reported as a failure here; the caller decides what a false
            // Uploaded flag means.
            if (!stopToken.IsCancellationRequested && !chunk.Uploaded)
            {
                logger.Log("ChunkedUploader:: All attempts to upload chunk #" + chunk.ChunkIndex + " failed");
            }
        }

        // upload video
        public static string UploadVideo(FileStream videoStream, IxnelixMediaEntry mediaEntry, CancellationToken abortToken, Action<UploadProgressEvent> onProgress)
        {
            // A null token means the upload was cancelled; a failed upload throws out of this
            // method instead.
            var uploadToken = UploadFile(videoStream, abortToken, onProgress);

            // Also returns null when cancellation arrives after the token came back, so no entry
            // is created.
            if (string.IsNullOrEmpty(uploadToken) || abortToken.IsCancellationRequested)
            {
                return null;
            }

            var manager = new KSManager { AbortToken = abortToken };

            // The entry is created only after the file is fully sent, and the returned entry
            // replaces the passed one so its service-assigned Id is used.
            mediaEntry = manager.Client.MediaService.Add(mediaEntry);
            // Attaches the uploaded file to the new entry through the token; the Id of the
            // returned entry is the result.
            mediaEntry = manager.Client.MediaService.AddContent(mediaEntry.Id, new IxnelixUploadedFileTokenResource { Token = uploadToken });

            return mediaEntry.Id;
        }

        // upload ppt slide and attach it as thumbnail
        public static string UploadSlide(FileStream imageStream, string mediaId, IxnelixThumbCuePoint cueData, CancellationToken abortToken, Action<UploadProgressEvent> onProgress)
        {
            // Cancellation is handled as in UploadVideo: null before any cue point or asset is
            // created.
            var uploadToken = UploadFile(imageStream, abortToken, onProgress);

            if (string.IsNullOrEmpty(uploadToken) || abortToken.IsCancellationRequested)
            {
                return null;
            }

            var manager = new KSManager { AbortToken = abortToken };

            // The cue point is created first because the thumbnail asset links to it by CuePointId
            // and belongs to the media entry mediaId.
            var cuePoint = manager.Client.CuePointService.Add(cueData);
            var asset = manager.Client.ThumbAssetService.Add(mediaId, new IxnelixTimedThumbAsset { CuePointId = cuePoint.Id });
            // The image content is attached last, through the upload token.
            manager.Client.ThumbAssetService.SetContent(asset.Id, new IxnelixUploadedFileTokenResource { Token = uploadToken });

            return asset.Id;
        }

        // upload jpg as extra thumbnail
        public static string UploadVideoThumbail(FileStream imageStream, string mediaId, IxnelixThumbAsset thumbData, Action<UploadProgressEvent> onProgress)
        {
            // No cancellation here: a new CancellationToken can never be cancelled, so UploadFile
            // returns its token or throws.
            var manager = new KSManager();
            var uploadToken = UploadFile(imageStream, new CancellationToken(), onProgress);

            var asset = manager.Client.ThumbAssetService.Add(mediaId, thumbData);
            asset = manager.Client.ThumbAssetService.SetContent(asset.Id, new IxnelixUploadedFileTokenResource { Token = uploadToken });
            // The new asset becomes the entry's default thumbnail.
            manager.Client.ThumbAssetService.SetAsDefault(asset.Id);

            return asset.Id;
        }

        // upload session (single and multi stream)
        public static UploadResult UploadSession(RecordingSessionMetadata metadata, CancellationToken abortToken, UploadProgress status)
        {
            // Ids of media entries created so far, which the catch block deletes if the session
            // fails. Secondary ids are inserted at the front, so the list holds secondaries newest
            // first followed by the primary, and cleanup deletes them in that order.
            var mediaIds = new List<string>();
            var logger = DependencyInjector.Resolve<ILogger>();
            // One manager serves the whole session, so its client is reused until it is an hour
            // old; the catch block reuses it for cleanup.
            var manager = new KSManager { AbortToken = abortToken };

            // Every failure and every cancellation leaves through an exception into the catch
            // below, which turns it into Error or Cancelled; cancellations throw a bare Exception
            // for this.
            try
            {
                logger.Log("UploadSession:: Will upload " + metadata.SessionID);

                // get the latest config.xml from settings
                var config = ConfigXml.FromSettings();

                // The license from before the refresh is kept so a change made by the refresh can
                // be detected.
                var clientLicense = config.clientLicense;

                // try refresh the APIKS and config.xml details for continous valid uploads
                config = config.GetRefreshedConfig();

                if (clientLicense != config.clientLicense)
                {
                    // A changed license is recorded as a persisted flag in app settings.
                    AppSettings.Instance["IXNELIX_LICENSE_MSG"] = true;
                    AppSettings.Instance.Save();
                }

                logger.Log("UploadSession:: APIKS has been refreshed");
                // The refreshed config is saved before its validity is checked below, so an
                // invalid refresh is persisted as well.
                config.Save();

                // non av recording (slide show upload)
                var isSlideOnly = metadata.Recordings[0].MediaType == MediaType.Presentation;

                if (!config.IsValid)
                {
                    logger.Log("ERROR - Auth: Refeshed config doesn't have enough details to proceed");
                    throw new Exception("Failed to refresh upload credentials");
                }

                // Only license "1" may upload more than one recording or a slide show; any other
                // value allows a single recording that is not a presentation. Example: two camera
                // recordings under license "2" throw here and the session ends as Error.
                if (config.clientLicense != "1" && (metadata.Recordings.Length > 1 || isSlideOnly))
                {
                    throw new Exception("You don't have permission to upload multi stream recordings");
                }

                // get all videos to be uploaded
                var videos = metadata.Recordings.Where(x => x.MediaType != MediaType.Presentation).Select(x => new UploadItem
                {
                    File = x.GetFullFilePath(),
                    Title = x.DeviceName,
                    Size = new FileInfo(x.GetFullFilePath()).Length,
                    IsAudio = x.MediaType == MediaType.Audio
                }).ToList();

                // The videos list holds every recording that is not a presentation, audio
                // included, each with its file size read from disk. Without a slide show, slides
                // stays empty and audioSlide keeps Size 0, adding nothing to the total.
                var slides = new UploadItem[0];
                var audioSlide = new UploadItem { Size = 0 };

                if (isSlideOnly)
                {
                    // For a slide show the first recording's path serves as a folder holding both
                    // the slide image folder and the metadata file, whose names come from app
                    // settings.
                    var slideFolder = Path.Combine(metadata.Recordings[0].GetFullFilePath(), AppSettings.Instance.GetValue<string>("PRESENTATION_SLIDE_FOLDER"));
                    var presetationMetadataFile = Path.Combine(metadata.Recordings[0].GetFullFilePath(), AppSettings.Instance.GetValue<string>("PRESENTATION_METADATA_FILE"));

                    if (!File.Exists(presetationMetadataFile))
                    {
                        throw new FileNotFoundException("Metadata for the PPT doesn't exist");
                    }

                    // Each parsed slide becomes an item whose SlideTime is StartTime times 1000,
                    // truncated, so 12.5 becomes 12500. A missing image file makes FileInfo.Length
                    // throw, which fails the session.
                    var pptMetadata = PresentationData.DeSerialize(File.ReadAllText(presetationMetadataFile));

                    if (pptMetadata == null)
                    {
                        throw new Exception("Unable to parse PPT metadata");
                    }

                    // get the slide metadata which will be uploaded as cue points
                    slides = pptMetadata.Slides.Select(x => new UploadItem
                    {
                        Title = x.Title,
                        Description = x.Content,
                        SlideTime = (int) (x.StartTime*1000),
                        File = Path.Combine(slideFolder, x.Image),
                        Size = new FileInfo(Path.Combine(slideFolder, x.Image)).Length
                    }).ToArray();

                    // use the first slide as thumbnail for audio PPT
                    if (videos.Any(x => x.IsAudio))
                    {
                        // Reached only when some video is audio. The first slide's image is
                        // counted a second time in the total and later becomes the entry's default
                        // thumbnail; with no slides, First throws and the session fails.
                        var first = slides.First();
                        audioSlide.File = first.File;
                        audioSlide.Size = new FileInfo(first.File).Length;
                    }
                }

                if (abortToken.IsCancellationRequested)
                {
                    // These bare exceptions carry no message; the catch recognizes cancellation
                    // through the token, not through the exception.
                    throw new Exception();
                }

                // get the total upload size of all media items and slides
                var totalUploadSize = videos.Sum(x => x.Size) + slides.Sum(x => x.Size) + audioSlide.Size;

                // totalUploaded counts bytes of items fully sent and currentUploadedSize the bytes
                // of the item in flight; both are measured against totalUploadSize, the sum of all
                // videos, all slides and the audio thumbnail.
                var totalUploaded = 0L;
                var currentUploadedSize = 0L;
                var elapsed = 0.0;
                var startTime = DateTime.Now;

                logger.Log("UploadSession:: Total upload size is " + totalUploadSize);
                logger.Log("UploadSession:: Upload has been started at " + startTime);

                // CC_RearrangeMoovMDat runs on each video file on a separate thread so the wait
                // below can also end on cancellation.
                var qtDoneEvent = new ManualResetEvent(false);
                var qtThread = new Thread(() =>
                {
                    try
                    {
                        foreach (var v in videos)
                        {
                            logger.Log("UploadSession:: RearrangeMoov - " + v.File);
                            PrineraAVSPInvoke.CC_RearrangeMoovMDat(v.File);
                        }

                        logger.Log("UploadSession:: All RearrangeMoov completed");
                    }
                    catch { }
                    finally
                    {
                        // Set in finally so the wait ends even when a call throws; an exception
                        // from the loop is dropped and the uploads still go ahead.
                        qtDoneEvent.Set();
                    }
                });

                qtThread.Start();
                logger.Log("UploadSession:: Waiting for RearrangeMoov...");
                // Returns when either the rearranging finishes or cancellation is requested,
                // whichever comes first.
                WaitHandle.WaitAny(new WaitHandle[] { qtDoneEvent, abortToken.WaitHandle });

                if (abortToken.IsCancellationRequested)
                {
                    logger.Log("UploadSession:: Upload Cancelled, so aborting RearrangeMoov");

                    try
                    {
                        // Tries to abort the still running thread; any exception from the abort is
                        // ignored before the cancellation exception is thrown.
                        qtThread.Abort();
                    }
                    catch { }

                    throw new Exception();
                }

                logger.Log("UploadSession:: RearrangeMoov is done. Starting uploads...");
                // Stays empty until the first video is uploaded; later videos use it as
                // ParentEntryId, and slides and the audio thumbnail attach to it.
                var mediaId = string.Empty;

                // loop through all videos
                for (var i = 0; i < videos.Count(); i++)
                {
                    // Checked before each file is opened, so a cancellation between videos stops
                    // before the next upload starts.
                    if (abortToken.IsCancellationRequested)
                    {
                        throw new Exception();
                    }

                    using (var stream = File.OpenRead(videos[i].File))
                    {
                        // The first video, in Recordings order, becomes the primary entry named
                        // after the session; every later one becomes its child, named by its
                        // device name.
                        if (i == 0)
                        {
                            // upload the first video as primary media id
                            logger.Log("UploadSession:: Uploading primary media");

                            var mediaEntry = new IxnelixMediaEntry
                            {
                                Name = metadata.Title,
                                Description = metadata.Description,
                                MediaType = videos[i].IsAudio ? IxnelixMediaType.AUDIO : IxnelixMediaType.VIDEO,
                                Tags = metadata.ExtensionData.GetValue<string>("Tags")
                            };


                            // Progress from inside UploadFile arrives here. Example: with a total
                            // of 200,000,000 bytes, 50,000,000 already done and 25,000,000 of this
                            // file sent after 30 s, Progress is 37 by integer division,
                            // EstimatedTimeLeft is 30/37*63, about 51.1 s, and UploadSpeed is
                            // 74,000,000/30, about 2,466,667 bytes per second.
                            mediaId = UploadVideo(stream, mediaEntry, abortToken, uploadProgress =>
                            {
                                elapsed = (DateTime.Now - startTime).TotalSeconds;
                                currentUploadedSize = uploadProgress.BytesUploaded;

                                status.BytesUploaded = totalUploaded + currentUploadedSize;
                                status.Progress = (int) (((totalUploaded + currentUploadedSize)*100)/totalUploadSize);
                                status.EstimatedTimeLeft = (elapsed/status.Progress)*(100 - status.Progress);
                                status.UploadSpeed = (totalUploadSize*status.Progress/100d)/elapsed;
                            });

                            logger.Log("UploadSession:: Primary media entry # is " + mediaId);
                            // After a cancellation the id is null but still added; cleanup skips
                            // null and empty ids.
                            mediaIds.Add(mediaId);
                        }
                        else
                        {
                            // upload others as secondary media
                            logger.Log("UploadSession:: Uploading secondary media #" + i);

                            var mediaEntry = new IxnelixMediaEntry
                            {
                                Name = videos[i].Title,
                                Description = metadata.Description,
                                MediaType = videos[i].IsAudio ? IxnelixMediaType.AUDIO : IxnelixMediaType.VIDEO,
                                ParentEntryId = mediaId,
                                Tags = metadata.ExtensionData.GetValue<string>("Tags")
                            };

                            // Same progress formula as for the primary entry, sharing the counters
                            // captured by all these callbacks.
                            var mediaIdSecondary = UploadVideo(stream, mediaEntry, abortToken, uploadProgress =>
                            {
                                elapsed = (DateTime.Now - startTime).TotalSeconds;
                                currentUploadedSize = uploadProgress.BytesUploaded;

                                status.BytesUploaded = totalUploaded + currentUploadedSize;
                                status.Progress = (int) (((totalUploaded + currentUploadedSize)*100)/totalUploadSize);
                                status.EstimatedTimeLeft = (elapsed/status.Progress)*(100 - status.Progress);
                                status.UploadSpeed = (totalUploadSize*status.Progress/100d)/elapsed;
                            });

                            logger.Log("UploadSession:: Media entry # is " + mediaIdSecondary);
                            mediaIds.Insert(0, mediaIdSecondary);
                        }
                    }

                    if (abortToken.IsCancellationRequested)
                    {
                        throw new Exception();
                    }

                    // After each file, progress snaps to the file's size on disk instead of the
                    // last reported byte count.
                    elapsed = (DateTime.Now - startTime).TotalSeconds;
                    totalUploaded += videos[i].Size;

                    status.BytesUploaded = totalUploaded;
                    status.Progress = (int) ((totalUploaded*100)/totalUploadSize);
                    status.EstimatedTimeLeft = (elapsed/status.Progress)*(100 - status.Progress);
                    status.UploadSpeed = (totalUploadSize*status.Progress/100d)/elapsed;
                }

                // upload ppt slides
                if (isSlideOnly)
                {
                    // Slides go up one by one in metadata order, each as a cue point at its
                    // SlideTime on the primary entry.
                    foreach (var slide in slides)
                    {
                        if (abortToken.IsCancellationRequested)
                        {
                            throw new Exception();
                        }

                        logger.Log("UploadSession:: Uploading slide " + slide.File);

                        using (var stream = File.OpenRead(slide.File))
                        {
                            try
                            {
                                // mediaId is passed both as the owner of the thumbnail asset and
                                // as the cue point's EntryId.
                                var imageId = UploadSlide(stream, mediaId, new IxnelixThumbCuePoint
                                {
                                    Title = slide.Title,
                                    Description = slide.Description,
                                    StartTime = slide.SlideTime,
                                    EntryId = mediaId,
                                    SubType = IxnelixThumbCuePointSubType.SLIDE
                                }, abortToken, uploadProgress =>
                                {
                                    elapsed = (DateTime.Now - startTime).TotalSeconds;
                                    currentUploadedSize = uploadProgress.BytesUploaded;

                                    status.BytesUploaded = totalUploaded + currentUploadedSize;
                                    status.Progress = (int) (((totalUploaded + currentUploadedSize)*100)/totalUploadSize);
                                    status.EstimatedTimeLeft = (elapsed/status.Progress)*(100 - status.Progress);
                                    status.UploadSpeed = (totalUploadSize*status.Progress/100d)/elapsed;
                                });

                                logger.Log("UploadSession:: Uploaded iamge #" + imageId);
                            }
                            catch (IxnelixAPIException apiex)
                            {
                                // break incase the ppt has more slides than the video end time
                                if (apiex.Code.IndexOf("START_TIME_IS_BIGGER_THAN_ENTRY_END_TIME", StringComparison.InvariantCultureIgnoreCase) != -1)
                                {
                                    logger.Log("UploadSession::Slides exceed video duration. Breaking out...");
                                    // Leaves the loop and skips the remaining slides; the session
                                    // still goes on to the audio thumbnail and can end as Success.
                                    break;
                                }
                                // Any other API error fails the session.
                                throw;
                            }
                        }

                        if (abortToken.IsCancellationRequested)
                        {
                            throw new Exception();
                        }

                        elapsed = (DateTime.Now - startTime).TotalSeconds;
                        totalUploaded += slide.Size;

                        status.BytesUploaded = totalUploaded;
                        status.Progress = (int) ((totalUploaded*100)/totalUploadSize);
                        status.EstimatedTimeLeft = (elapsed/status.Progress)*(100 - status.Progress);
                        status.UploadSpeed = (totalUploadSize*status.Progress/100d)/elapsed;
                    }

                    if (abortToken.IsCancellationRequested)
                    {
                        throw new Exception();
                    }

                    // if audio-only, add first thumbnail as the primary thumbnail
                    if (audioSlide.Size > 0)
                    {
                        // A failure here is only logged; the session can still succeed.
                        try
                        {
                            using (var stream = File.OpenRead(audioSlide.File))
                            {
                                // The empty progress callback keeps this upload out of the status
                                // figures.
                                UploadVideoThumbail(stream, mediaId, new IxnelixThumbAsset(), p => { });
                            }
                        }
                        catch (Exception ex1)
                        {
                            logger.LogError("UploadSession:: Exception when setting thumbnail for audio ppt", ex1);
                        }
                    }
                }

                // Last cancellation check; past it the session is marked as finished.
                if (abortToken.IsCancellationRequested)
                {
                    throw new Exception();
                }

                // The finished upload is written back to the session: its recordings are marked
                // uploaded and its URL is the primary entry's address on the partner platform.
                foreach (var recording in metadata.Recordings)
                {
                    recording.UploadState = UploadState.Uploaded;
                }

                metadata.URL = config.entryUrl + "/" + mediaId;

                // The session is saved where the client reloads it. A failed save is only logged
                // and does not fail the finished upload.
                try
                {
                    // The file name is the session id plus ".xml", inside the media storage folder
                    // named in app settings.
                    RecordingSessionMetadata.SaveToFile(metadata, Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), metadata.SessionID + ".xml"));
                }
                catch (Exception ex1)
                {
                    logger.LogError("UploadSession:: Exception when saving the session metadata", ex1);
                }

                logger.Log("UploadSession:: Upload operation is complete. Result =  Success");
                return UploadResult.Success;
            }
            catch (Exception ex)
            {
                try
                {
                    // Reading Client may build a new client and refresh configuration, so a
                    // failure there is caught by the surrounding try as well.
                    var client = manager.Client;

                    if (mediaIds.Any() && client != null)
                    {
                        // Null or empty ids, as returned by a cancelled UploadVideo, are skipped.
                        foreach (var x in mediaIds.Where(x => !string.IsNullOrEmpty(x)))
                        {
                            client.MediaService.Delete(x);
                        }
                    }
                }
                catch (Exception ex1)
                {
                    // failed to delete the media entry
                    logger.LogError("IxnelixHttpUploader::Exception during cleanup. Failed to delete media entry: " + ex1.Message, ex1);
                }

                // Cancellation takes precedence over the actual exception: any failure while the
                // token is cancelled is reported as Cancelled and not logged.
                if (abortToken.IsCancellationRequested)
                {
                    return UploadResult.Cancelled;
                }

                logger.LogError("IxnelixHttpUploader::UploadSession: " + ex.Message, ex);
                return UploadResult.Error;
            }
        }

        /// <summary>
        /// Holds one client and builds it on the first read of Client and again whenever the last
        /// build is more than ExpiryInterval minutes old. AbortToken must be set before the first
        /// read: it is copied into the client at build time, so later changes reach only a rebuilt
        /// client.
        /// </summary>
        public class KSManager
        {
            /// <summary>
            /// In minutes, compared with the time of the last build.
            /// </summary>
            private const int ExpiryInterval = 60;
            private IxnelixClient _client;
            /// <summary>
            /// Time of the last build; until the first build the null check on _client forces one.
            /// </summary>
            private DateTime _refreshTime;
            public CancellationToken AbortToken { get; set; }
            /// <summary>
            /// Appears only in the refresh log line.
            /// </summary>
            public int ID { get; set; }

            public IxnelixClient Client
            {
                get
                {
                    // Example: built at 10:00, a read at 11:00 reuses the client because the age
                    // must exceed 60 minutes, while a read at 11:01 rebuilds it.
                    if (_client == null || DateTime.Now - _refreshTime > TimeSpan.FromMinutes(ExpiryInterval))
                    {
                        DependencyInjector.Resolve<ILogger>().Log("AutorenewClient:: " + ID + " - Auto-Refreshing K-Tokens");
                        _refreshTime = DateTime.Now;
                        _client = CreateClient();
                    }

                    return _client;
                }
            }

            /// <summary>
            /// Each build fetches a refreshed config, so a rebuilt client carries the current
            /// config.apiks and service URL. int.Parse throws when partnerId is not a whole number.
            /// </summary>
            private IxnelixClient CreateClient()
            {
                var config = ConfigXml.FromSettings();
                config = config.GetRefreshedConfig();

                var client = new IxnelixClient(new IxnelixConfiguration
                {
                    ServiceUrl = config.serviceUrl,
                    Logger = new ApiLogger()
                })
                {
                    KS = config.apiks,
                    AbortToken = AbortToken,
                    PartnerId = int.Parse(config.partnerId)
                };

                return client;
            }
        }

        /// <summary>
        /// Adapts the Ixnelix library's logger interface to the application's ILogger, prefixing
        /// each message so library lines stand apart in the log.
        /// </summary>
        public class ApiLogger : IIxnelixLogger
        {
            private readonly ILogger _logger;

            public ApiLogger()
            {
                _logger = DependencyInjector.Resolve<ILogger>();
            }

            public void Log(string msg)
            {
                _logger.Log("Ixnelix_Lib::" + msg);
            }
        }

        /// <summary>
        /// Carries the bytes of the current file sent so far, counted from the file's start.
        /// </summary>
        public class UploadProgressEvent : EventArgs
        {
            public int BytesUploaded { get; set; }
        }

        /// <summary>
        /// A MemoryStream over a fixed byte array that calls OnRead after every Read with the
        /// position reached; upload progress is reported through these reads as the client library
        /// consumes the data.
        /// </summary>
        public class ProgressMemStream : MemoryStream
        {
            /// <summary>
            /// The argument is the new position; the callbacks in UploadFile ignore it and read
            /// Position themselves. When null, nothing is reported.
            /// </summary>
            public Action<long> OnRead;

            public ProgressMemStream(byte[] data) : base(data)
            {
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // The callback fires after the base read, so Position already includes the bytes
                // just read; a read at the end returns 0 and reports the same position again.
                var result = base.Read(buffer, offset, count);
                if (OnRead != null)
                {
                    OnRead.Invoke(Position);
                }

                return result;
            }
        }

        /// <summary>
        /// Describes one file to send. Videos and slides get File and Size together from disk;
        /// audioSlide keeps Size 0 when there is no audio thumbnail to send.
        /// </summary>
        public class UploadItem
        {
            public string Title;
            public string Description;
            public string File;
            /// <summary>
            /// Bytes on disk, used for the total and to advance progress after each item.
            /// </summary>
            public long Size;
            /// <summary>
            /// Cue point start time, the slide's StartTime times 1000.
            /// </summary>
            public int SlideTime;
            /// <summary>
            /// Selects the AUDIO media type and, for slide shows, triggers the audio thumbnail.
            /// </summary>
            public bool IsAudio;
        }

        /// <summary>
        /// One chunk's data and flags for a single upload call, plus the outcome that UploadChunk
        /// writes back.
        /// </summary>
        public class ChunkData
        {
            public ProgressMemStream Stream;
            public int ChunkIndex;
            /// <summary>
            /// Byte offset of the chunk within the file.
            /// </summary>
            public long Position;
            /// <summary>
            /// False only for the chunk at offset 0.
            /// </summary>
            public bool Resume;
            /// <summary>
            /// True for the chunk whose read reached the end of the file.
            /// </summary>
            public bool Final;
            /// <summary>
            /// Set by UploadChunk after a successful attempt and read by UploadFile.
            /// </summary>
            public bool Uploaded;
        }
    }
}
