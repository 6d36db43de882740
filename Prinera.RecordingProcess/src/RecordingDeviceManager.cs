/*
 * Exposes the native capture library as static calls that return managed results: device and
 * resolution lists, and start, stop, pause and preview controls for screen, webcam and voice
 * recording. The enumeration methods allocate large unmanaged buffers, pass them to the native
 * call inside a parameter struct, copy the strings out and free every buffer in finally. Calls
 * whose completion is reported later register a native callback from a thread-pool thread and
 * block the caller on a ManualResetEvent until that callback signals.
 */
using Prinera.Utilities.PInvoke;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Prinera.RecordingProcess
{
    /// <summary>
    /// Static wrapper over PrineraAVSPInvoke. Native calls return 0 on success. Device indexes
    /// refer to positions in the enumerated lists.
    /// </summary>
    public static class RecordingDeviceManager
    {
        /// <summary>
        /// Kept in a static field so the garbage collector does not reclaim the delegate passed to
        /// CL_SetCallback once StartVoicePreview's worker thread ends.
        /// </summary>
        private static PrineraAVSPInvoke.CL_Callback _audioVolCallback;

        public static IEnumerable<string> EnumerateVideoDevices()
        {
            IntPtr[] deviceNamePtrArray = null;
            PrineraAVSPInvoke.ResolutionData[] resolutionArray = null;
            try
            {
                PrineraAVSPInvoke.ChooseVideoDeviceParam param = new PrineraAVSPInvoke.ChooseVideoDeviceParam { Selected = 0xFFFFFFFE };
                // Names get 1024 buffers of 512 bytes each, and resolutions get 1024
                // ResolutionData(512) entries; the deviceResolution memory of each entry is freed
                // in finally.
                deviceNamePtrArray = new IntPtr[1024];
                resolutionArray = new PrineraAVSPInvoke.ResolutionData[1024];
                for (int i = 0; i < 1024; i++)
                {
                    deviceNamePtrArray[i] = Marshal.AllocHGlobal(512);
                }
                for (int j = 0; j < 1024; j++)
                {
                    resolutionArray[j] = new PrineraAVSPInvoke.ResolutionData(512);
                }
                param.DeviceNamePtrArray = deviceNamePtrArray;
                param.supportedResolutions = resolutionArray;

                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                Marshal.StructureToPtr(param, ptr, true);
                Marshal.FreeHGlobal(ptr);
                int res = PrineraAVSPInvoke.CC_EnumerateVideoDevices(ref param);
                // ToArray reads every name before finally frees the buffers, because a lazy Where
                // would be read later. Empty slots are dropped, and a nonzero native result gives
                // an empty array instead of an exception.
                return (res == 0)
                    ? param.Devices.Where(x => !string.IsNullOrEmpty(x)).ToArray()
                    : new string[0];
            }
            catch (Exception e)
            {
                // The native or marshalling failure is kept as InnerException.
                throw new Exception("Error when enumerating video devices", e);
            }
            finally
            {
                if (deviceNamePtrArray != null)
                    foreach (var ptr in deviceNamePtrArray) {
                        Marshal.FreeHGlobal(ptr);
                    }
                foreach (var resolutionData in resolutionArray)
                {
                    Marshal.FreeHGlobal(resolutionData.deviceResolution);
                }
            }
        }

        public static IEnumerable<string> EnumerateAudioDevices()
        {
            IntPtr[] deviceNamePtrArray = null;
            PrineraAVSPInvoke.ResolutionData[] resolutionArray = null;
            try
            {
                // Same buffer setup and cleanup as EnumerateVideoDevices, but the names are read
                // from param.Strings of the audio struct.
                PrineraAVSPInvoke.ChooseAudioDeviceParam param = new PrineraAVSPInvoke.ChooseAudioDeviceParam { Selected = 0xFFFFFFFE };
                deviceNamePtrArray = new IntPtr[1024];
                resolutionArray = new PrineraAVSPInvoke.ResolutionData[1024];
                for (int i = 0; i < 1024; i++)
                {
                    deviceNamePtrArray[i] = Marshal.AllocHGlobal(512);
                }
                for (int j = 0; j < 1024; j++)
                {
                    resolutionArray[j] = new PrineraAVSPInvoke.ResolutionData(512);
                }
                param.DeviceNamePtrArray = deviceNamePtrArray;
                param.supportedResolutions = resolutionArray;

                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                Marshal.StructureToPtr(param, ptr, true);
                Marshal.FreeHGlobal(ptr);
                int res = PrineraAVSPInvoke.CC_EnumerateAudioDevices(ref param);
                return (res == 0)
                    ? param.Strings.Where(x => !string.IsNullOrEmpty(x)).ToArray()
                    : new string[0];
            }
            catch (Exception e)
            {
                throw new Exception("Error when enumerating audio devices", e);
            }
            finally
            {
                if (deviceNamePtrArray != null)
                    foreach (var ptr in deviceNamePtrArray)
                    {
                        Marshal.FreeHGlobal(ptr);
                    }
                foreach (var resolutionData in resolutionArray)
                {
                    Marshal.FreeHGlobal(resolutionData.deviceResolution);
                }
            }
        }

        /// <summary>
        /// One capture format of a webcam. Index is its position in the list returned by
        /// EnumerateWebcamResolutions, and Name is a display label built there.
        /// </summary>
        public struct CamResolution
        {
            public int Stream;
            public int Width;
            public int Height;
            public float Fps;
            public int Index;
            public string Name;
            public string ColorFmt;
            public bool IsH264;
        }

        /// <summary>
        /// A nonzero native result gives an empty list instead of an exception.
        /// </summary>
        public static IEnumerable<CamResolution> EnumerateWebcamResolutions(uint webcam)
        {
            IntPtr[] deviceNamePtrArray = null;
            PrineraAVSPInvoke.ResolutionData[] resolutionArray = null;
            try
            {
                PrineraAVSPInvoke.ChooseVideoDeviceParam param = new PrineraAVSPInvoke.ChooseVideoDeviceParam { Selected = 0xFFFFFFFE };
                param.ResolutionSelection = 0;
                // Selected is set to the webcam's device index, replacing the initializer's value.
                param.Selected = webcam;
                deviceNamePtrArray = new IntPtr[1024];
                resolutionArray = new PrineraAVSPInvoke.ResolutionData[1024];
                for (int i = 0; i < 1024; i++)
                {
                    deviceNamePtrArray[i] = Marshal.AllocHGlobal(512);
                }
                for (int j = 0; j < 1024; j++)
                {
                    resolutionArray[j] = new PrineraAVSPInvoke.ResolutionData(512);
                }
                param.DeviceNamePtrArray = deviceNamePtrArray;
                param.supportedResolutions = resolutionArray;

                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                Marshal.StructureToPtr(param, ptr, true);
                Marshal.FreeHGlobal(ptr);
                int res = PrineraAVSPInvoke.CC_EnumerateVideoResolutions(ref param);
                if (res != 0)
                {
                    return new CamResolution[] { };
                }
                // Only stream 0 is kept. Each text is "width;height;fps;format", e.g.
                // "1280;720;30;NV12" gives 1280, 720, 30 and "NV12". float.Parse uses the invariant
                // culture's decimal separator. A malformed entry throws and is wrapped below.
                var rezs = param.Resolutions.Where(x => x.streamIndex == 0)   
                .Select(x =>
                {
                    var data = x.ResolutionText.Split(';');
                    return new CamResolution()
                    {
                        Width = int.Parse(data[0]),
                        Height = int.Parse(data[1]),
                        Fps = float.Parse(data[2], CultureInfo.InvariantCulture),
                        Stream = (int) x.streamIndex,
                        Index = (int) x.resolutionIndex,
                        ColorFmt = data[3],
                        IsH264 = x.isH264 == 1
                    };
                })
                .ToArray();
                for (int i = 0; i < rezs.Length; i++)
                {
                    // Index is renumbered 0, 1, 2… over the filtered list, replacing the native
                    // resolutionIndex. Name example: 1280, 720, 29.97 and "NV12" give "1280 x 720
                    // 29.97 FPS | NV12", and an Fps of 30 prints as "30".
                    rezs[i].Index = i;
                    rezs[i].Name = rezs[i].Width + " x " + rezs[i].Height + " " + rezs[i].Fps.ToString("0.##") + " FPS | " + rezs[i].ColorFmt;
                }

                return rezs;
            }
            catch (Exception e)
            {
                throw new Exception("Error when enumerating webcam resolutions", e);
            }
            finally
            {
                if (deviceNamePtrArray != null)
                    foreach (var ptr in deviceNamePtrArray)
                    {
                        Marshal.FreeHGlobal(ptr);
                    }
                foreach (var resolutionData in resolutionArray)
                {
                    Marshal.FreeHGlobal(resolutionData.deviceResolution);
                }
            }
        }

        public static int GetWebcamIndex(string webcam)
        {
            var webcams = EnumerateVideoDevices().ToArray();
            // A missing or null name gives -1 from IndexOf, which Math.Max turns into 0, so the
            // first webcam is used. Each call enumerates the devices again natively.
            return Math.Max(0, Array.IndexOf(webcams, webcam));
        }

        public static int GetMicIndex(string mic)
        {
            var mics = EnumerateAudioDevices().ToArray();
            // Unlike GetWebcamIndex, a missing name returns -1.
            return Array.IndexOf(mics, mic);
        }

        public static int GetStereoIndex()
        {
            var mics = EnumerateAudioDevices().ToArray();
            // Returns the first audio device whose name contains "stereo mix" in any letter case
            // under the current culture, or -1.
            for (int i = 0; i < mics.Length; i++)
            {
                var mic = mics[i];
                if (mic.IndexOf("stereo mix", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    return i;
                }
            }
            return -1;
        }
        
        public static Tuple<bool, bool> StartScreenRecording(int monitorIndex, PrineraAVSPInvoke.LPRECT rect, bool highQuality, int webcam, IntPtr webcamHandle, int microphone, string file, bool baselineMode = false, string audio = null, int webcamResolution = 0, bool multiStreamSync = false, bool recordSystemAudio = false, string sysAudioFile = null )
        {
            // Two native flags are inverted relative to the parameters: highQuality passes its
            // negation, and multiStreamSync passes 0 when true and 1 when false. The int result is
            // cast to ClientExceptionMessageKey.
            var res = (Utilities.General.ClientExceptionMessageKey)PrineraAVSPInvoke.CL_ScreenStartRecording(webcamHandle, file, !highQuality, baselineMode ? 1 : 0, audio, monitorIndex, rect, webcam, microphone, webcamResolution, multiStreamSync ? 0 : 1, recordSystemAudio, sysAudioFile);
            // WebcamRecordNotInitNotCrit still counts as started; any other non-success result
            // returns (false, false).
            if (res != Utilities.General.ClientExceptionMessageKey.Success &&
                res != Utilities.General.ClientExceptionMessageKey.WebcamRecordNotInitNotCrit)
            {
                return new Tuple<bool, bool>(false, false);
            }

            // Item1 tells whether recording started, and Item2 whether the native result was plain
            // Success. Without an audio path the method returns (true, false) at once, even when
            // the result was Success.
            if (audio != null)
            {
                // there is some delay before recording actually begins.
                ManualResetEvent waitForStart = new ManualResetEvent(false);
                bool success = false;
                // A pool thread registers the callback and starts the start-status watch; the
                // callback sets success and releases the wait. GC.KeepAlive keeps the delegate
                // reachable until after the status call returns.
                ThreadPool.QueueUserWorkItem(delegate (object e)
                {
                    var recordingStartedCb = new PrineraAVSPInvoke.CL_Callback((IntPtr i) =>
                    {
                        success = true;
                        waitForStart.Set();
                        return 0;
                    });
                    PrineraAVSPInvoke.CL_SetCallback(recordingStartedCb);
                    PrineraAVSPInvoke.CL_ScreenGetScreenStartStatusStart();
                    GC.KeepAlive(recordingStartedCb);
                });
                // WaitOne has no timeout, so the caller blocks until the start callback fires;
                // status reporting is stopped after that.
                waitForStart.WaitOne();
                PrineraAVSPInvoke.CL_ScreenGetScreenStartStatusStop();
                return new Tuple<bool, bool>(success, res == Utilities.General.ClientExceptionMessageKey.Success);
            }
            return new Tuple<bool, bool>(true, false);
        }

        /// <summary>
        /// Only a native status of 1 counts as ready.
        /// </summary>
        public static bool IsScreenReady()
        {
            return PrineraAVSPInvoke.CL_GetScreenStartStatus() == 1;
        }

        public static void SetScreenReady()
        {
            // Passes 1 to the native multi-stream sync setter, the same value StartScreenRecording
            // sends when multiStreamSync is false.
            PrineraAVSPInvoke.CL_ScreenSetMultiStreamSync(1);
        }

        public static bool StopScreenRecording(bool merge = false, string video = null, string audio = null)
        {
            // Without merge the method returns whether this stop result is Success; with merge
            // this value is overwritten by the voice-over start result.
            var res = (Utilities.General.ClientExceptionMessageKey)PrineraAVSPInvoke.CL_ScreenStopRecording();
            if (merge)
            {
                // The merged output is first written to a new GUID-named .mp4 in video's folder.
                var tempFile = Path.Combine(Path.GetDirectoryName(video), Guid.NewGuid() + ".mp4");
                res = (Utilities.General.ClientExceptionMessageKey)PrineraAVSPInvoke.CL_MediaProcessVoiceOverStart(video, audio, tempFile, 0);
                if (res == Utilities.General.ClientExceptionMessageKey.Success)
                {
                    bool processingComplete = false;
                    
                    var mergeDone = new ManualResetEvent(false);
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        var cb = new PrineraAVSPInvoke.CL_Callback((IntPtr val) =>
                        {
                            // The native side passes a pointer to an int percentage; nothing is
                            // done below 100.
                            var percentage = Marshal.ReadInt32(val);
                            
                            if (percentage >= 100)
                            {
                                // At 100 percent the temporary file replaces video with no backup
                                // and the separate audio file is deleted. Any failure here is
                                // swallowed and leaves processingComplete false, and finally still
                                // releases the waiting caller.
                                try
                                {
                                    PrineraAVSPInvoke.CL_MediaProcessVoiceOverStop();
                                    File.Replace(tempFile, video, null);
                                    File.Delete(audio);
                                    processingComplete = true;
                                }
                                catch (Exception)
                                {
                                }
                                finally
                                {
                                    mergeDone.Set();
                                }
                            }
                            return 0;
                        });
                        PrineraAVSPInvoke.CL_SetCallback(cb);
                        PrineraAVSPInvoke.CL_MediaProcessGetVoiceOverPercentage();
                        GC.KeepAlive(cb);
                    });
                    // Blocks until the callback reaches 100 percent; the result is true only if
                    // both the replace and the delete succeeded.
                    mergeDone.WaitOne();
                    return processingComplete;
                }
                else
                {
                    return false;
                }
            }
            return res == Utilities.General.ClientExceptionMessageKey.Success;
        }

        public static void PauseScreenRecording()
        {
            PrineraAVSPInvoke.CL_ScreenPauseRecording();
        }

        public static void ResumeScreenRecording()
        {
            PrineraAVSPInvoke.CL_ScreenResumeRecording();
        }

        public static bool StartWebcamRecording(IntPtr handle, int stream, int resolution, int deviceIndex, int audioDevice, string file, bool baselineMode, bool multiStreamSync, bool recordSystemAudio, string systemAudioFile)
        {
            // This enumerates the device's resolutions first, so a parse or native failure there
            // throws the wrapped exception and recording does not start. multiStreamSync is
            // inverted the same way as in screen recording.
            EnumerateWebcamResolutions((uint) deviceIndex);
            return PrineraAVSPInvoke.CL_WebCamStartRecording(handle, file, stream, resolution, deviceIndex, audioDevice, recordSystemAudio, baselineMode ? 1 : 0, multiStreamSync ? 0 : 1, systemAudioFile) == 0;
        }


        /// <summary>
        /// Only a native status of 1 counts as ready.
        /// </summary>
        public static bool IsWebcamReady(int deviceIndex)
        {
            return
                PrineraAVSPInvoke.CL_GetWebCamStartStatus(deviceIndex) == 1;
        }

        public static void SetWebcamReady(int deviceIndex)
        {
            PrineraAVSPInvoke.CL_WebCamSetMultiStreamSync(1, deviceIndex);
        }

        public static bool StopWebcamRecording(int deviceIndex, out long startTime)
        {
            // startTime is set from the native value even when the stop fails, and stays 0 if the
            // native call does not write it.
            long val = 0;
            var res = PrineraAVSPInvoke.CL_WebCamStopRecording(deviceIndex, ref val);
            startTime = val;
            return res == 0;
        }
        public static bool StartWebcamPreview(IntPtr handle, int stream, int resolution, int deviceIndex)
        {
            var res =
                PrineraAVSPInvoke.CL_WebCamStartPreview(handle, stream, resolution, deviceIndex);
            return res == 0;
        }

        public static bool StopWebcamPreview(int deviceIndex)
        {
            var res = PrineraAVSPInvoke.CL_WebCamStopPreview(deviceIndex);
            return res == 0;
        }

        public static void PauseWebcamRecording(int device)
        {
            PrineraAVSPInvoke.CL_WebCamPauseRecording(device);
        }

        public static void ResumeWebcamRecording(int device)
        {
            PrineraAVSPInvoke.CL_WebCamResumeRecording(device);
        }
        public static string GetWebcamSymbolicName(int device)
        {
            // A 512-byte unmanaged buffer receives the name, which is read as ANSI text up to its
            // first zero byte.
            var ptr = Marshal.AllocHGlobal(512);
            PrineraAVSPInvoke.CL_GetWebCamSymbolicName(device, ptr);
            return Marshal.PtrToStringAnsi(ptr);
        }
        public static bool IsWebcamAudioDeviceLost(int device)
        {
            bool res = false;
            PrineraAVSPInvoke.CL_WebCamCheckAudioDeviceLost(ref res, device);
            return res;
        }
        public static bool StartVoiceRecording(int deviceIndex, string file, bool recordSystemAudio)
        {
            // The system audio file argument is always null here, unlike in screen and webcam
            // recording.
            var res = PrineraAVSPInvoke.CL_VoiceStartRecording(file, deviceIndex, recordSystemAudio, (string) null);
            return res == 0;
        }

        public static bool StopVoiceRecording()
        {
            var res = PrineraAVSPInvoke.CL_VoiceStopRecording();
            return res == 0;
        }

        public static void PauseVoiceRecording()
        {
            PrineraAVSPInvoke.CL_VoicePauseRecording();
        }

        public static void ResumeVoiceRecording()
        {
            PrineraAVSPInvoke.CL_VoiceResumeRecording();
        }

        /// <summary>
        /// Unmutes the device and starts voice capture with a null file, then a pool thread
        /// registers AudioVolumeCallback, which updates VolumeLevel on each callback.
        /// </summary>
        public static void StartVoicePreview(int deviceIndex)
        {
            MuteAudio(false, deviceIndex);
            PrineraAVSPInvoke.CL_VoiceStartRecording(null, deviceIndex, false, null);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                _audioVolCallback = AudioVolumeCallback;
                PrineraAVSPInvoke.CL_SetCallback(_audioVolCallback);
                PrineraAVSPInvoke.CL_VoiceGetVolumeLevel();
            });
        }

        public static void StopVoicePreview()
        {
            PrineraAVSPInvoke.CL_VoiceStopRecording();
        }

        public static void MuteAudio(bool mute, int deviceIndex)
        {
            PrineraAVSPInvoke.CL_Mute(mute ? 1 : 0, deviceIndex);
        }

        /// <summary>
        /// The last level reported through AudioVolumeCallback; it stays 0 until the first callback
        /// after StartVoicePreview.
        /// </summary>
        public static int VolumeLevel
        {
            get; private set;
        }

        private static int AudioVolumeCallback(IntPtr val)
        {
            // Reads the int that the native pointer refers to; the callback always returns 0.
            VolumeLevel = Marshal.ReadInt32(val);
            return 0;
        }

        
        /// <summary>
        /// ServerForm calls this before any enumeration. qtPath is qt-faststart.exe beside this
        /// assembly.
        /// </summary>
        public static void Init(string logFolder, string mediaDir, string qtPath)
        {
            // Only these three directories are set; the other fields keep their default values.
            PrineraAVSPInvoke.PrineraSettingsParam param = new PrineraAVSPInvoke.PrineraSettingsParam
            {
                logFileDirectory = logFolder,
                mediaDirectory = mediaDir,
                qtFastStartExecDirectory = qtPath
            };
            PrineraAVSPInvoke.CC_InitSettings(ref param);
        }
    }
}
