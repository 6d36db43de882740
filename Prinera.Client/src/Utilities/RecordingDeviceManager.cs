/*
 * Wraps a native audio/video library in static methods that list webcams, microphones and webcam
 * resolutions, and start, pause, resume and stop screen, webcam and voice recordings. A static
 * constructor passes log, media and helper-executable paths to the native side once, before any
 * other member runs. The enumeration methods allocate fixed unmanaged buffers, let the native call
 * fill them, turn the results into managed strings or structs, and free the buffers in finally.
 * The recording methods turn native return codes into booleans. The screen-start wait, the
 * voice-over merge and the voice preview each register a native callback from a thread-pool work
 * item; the first two then block on a ManualResetEvent until that callback fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Utilities.General;
using Prinera.Utilities.PInvoke;
using System.Reflection;
using System.IO;
using System.Windows.Interop;
using Prinera.Client.Utilities;

namespace Prinera.Client.Utilities
{
    public static class RecordingDeviceManager
    {
        /// <summary>
        /// Runs once, before the first use of any member, so every enumeration and recording call
        /// reaches the native library after CC_InitSettings has received the log folder, the
        /// MEDIA_STORAGE_LOCATION setting and the full path of qt-faststart.exe in the executing
        /// assembly's folder.
        /// </summary>
        static RecordingDeviceManager()
        {
            var settings = new Prinera.Utilities.PInvoke.PrineraAVSPInvoke.PrineraSettingsParam();

            settings.logFileDirectory = AppComposer.Resolve<ILogger>().LogFolderPath;
            settings.mediaDirectory = AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION");
            settings.qtFastStartExecDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "qt-faststart.exe");

            PrineraAVSPInvoke.CC_InitSettings(ref settings);
        }

        #region Webcam Enumeration
        /// <summary>
        /// Pairs a device name with its position in the full native device list, not its position
        /// in the filtered result.
        /// </summary>
        public class WebcamEnumeration
        {
            public string Name { get; set; }
            public int Index { get; set; }
        }

        /// <summary>
        /// Returns the video devices whose names match no entry of deviceblacklist.cfg. The file is
        /// looked up by a relative path, so it resolves against the process's current directory;
        /// when it is missing, empty or holds only blank lines, no device is excluded. Example:
        /// devices A, B, C with B blacklisted give A with Index 0 and C with Index 2, because Index
        /// is assigned before filtering.
        /// </summary>
        public static WebcamEnumeration[] EnumerateVideoDevicesFiltered()
        {
            const string BlacklistCfgFile = "deviceblacklist.cfg";
            string[] blacklist = null;

            if (File.Exists(BlacklistCfgFile))
            {
                // Lines are trimmed and blank ones dropped, because an empty entry would match
                // every device: IndexOf of an empty string returns 0.
                blacklist = File.ReadAllLines(BlacklistCfgFile).Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
            }

            // A device is blacklisted when any entry occurs anywhere in its name, ignoring case;
            // for example, the entry "virtual" excludes "My Virtual Cam".
            Func<string, bool> isBlackListed = device => blacklist.Any(x => device.IndexOf(x, StringComparison.InvariantCultureIgnoreCase) != -1);

            // Replaces the predicate when there is no list, since the one above would dereference
            // a null blacklist.
            if (blacklist == null || blacklist.Length == 0)
            {
                isBlackListed = device => false;
            }

            return EnumerateVideoDevices()
                .ToList()
                .Select((x, index) => new WebcamEnumeration() { Name = x, Index = index })
                .Where((x, index) => !isBlackListed(x.Name))
                .ToArray();
        }

        /// <summary>
        /// Asks the native library for video device names. A non-success code gives an empty
        /// sequence rather than an exception. Exceptions raised on the managed side are wrapped
        /// with a message and rethrown, and the finally block frees the unmanaged buffers in every
        /// case.
        /// </summary>
        static IEnumerable<string> EnumerateVideoDevices()
        {
            IntPtr[] ptrArray = null;
            PrineraAVSPInvoke.ResolutionData[] resolutions = null;

            try
            {
                //Create a structure to hold the webcam selection parameters
                var param = new PrineraAVSPInvoke.ChooseVideoDeviceParam();

                param.Selected = 0xFFFFFFFE;

                //Allocating 1024 buffers for the names of all devices
                //each device name have 512 bytes
                ptrArray = new IntPtr[1024];

                // The finally block frees each entry's deviceResolution with FreeHGlobal, so these
                // buffers are released together with the name buffers.
                resolutions = new PrineraAVSPInvoke.ResolutionData[1024];

                // These are the only name slots handed to the native call: 1024 names of up to 512
                // bytes each, 524,288 bytes in all.
                for (int I = 0; I < 1024; I++)
                    ptrArray[I] = Marshal.AllocHGlobal(512);


                for (int I = 0; I < 1024; I++)
                    resolutions[I] = new PrineraAVSPInvoke.ResolutionData(512);

                //Assigning allocated memory to the param variable
                param.DeviceNamePtrArray = ptrArray;
                param.supportedResolutions = resolutions;

                //Alocating memory region to keep the param variable
                var paramPtr = Marshal.AllocHGlobal(Marshal.SizeOf(param));

                //Filling the structure to the allocated memory region
                Marshal.StructureToPtr(param, paramPtr, true);

                Marshal.FreeHGlobal(paramPtr);

                //Calling the enumerate function
                int error = PrineraAVSPInvoke.CC_EnumerateVideoDevices(ref param);

                string[] result = null;

                if (error != (int)ClientExceptionMessageKey.SuccessCode)
                {
                    result = new string[0];
                }
                else
                {
                    // Unused slots come back empty and are removed, so the result holds only the
                    // reported names, in native order.
                    result = param.Devices.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error when enumerating video devices", ex);
            }
            finally
            {
                // The null check covers a failure in the try block before the buffer array was
                // created.
                if (ptrArray != null)
                {
                    foreach (var ptr in ptrArray)
                        Marshal.FreeHGlobal(ptr);

                    foreach (var resol in resolutions)
                        Marshal.FreeHGlobal(resol.deviceResolution);
                }
            }
        }
        #endregion

        #region Audio Device Enumeration
        /// <summary>
        /// Uses the same buffer handling as video enumeration but calls the audio enumerator and
        /// reads names from Strings; a non-success code gives an empty sequence. Positions in this
        /// list are the values GetMicIndex and GetStereoIndex return.
        /// </summary>
        public static IEnumerable<string> EnumerateAudioDevices()
        {
            IntPtr[] ptrArray = null;
            PrineraAVSPInvoke.ResolutionData[] resolutions = null;

            try
            {
                //Create a structure to hold the audio device selection parameters
                var param = new PrineraAVSPInvoke.ChooseAudioDeviceParam();

                param.Selected = 0xFFFFFFFE;

                //Allocating 1024 buffers for the names of all devices
                //each device name have 512 bytes
                ptrArray = new IntPtr[1024];

                resolutions = new PrineraAVSPInvoke.ResolutionData[1024];

                for (int I = 0; I < 1024; I++)
                    ptrArray[I] = Marshal.AllocHGlobal(512);


                for (int I = 0; I < 1024; I++)
                    resolutions[I] = new PrineraAVSPInvoke.ResolutionData(512);

                //Assigning allocated memory to the param variable
                param.DeviceNamePtrArray = ptrArray;
                param.supportedResolutions = resolutions;

                //Alocating memory region to keep the param variable
                var paramPtr = Marshal.AllocHGlobal(Marshal.SizeOf(param));

                //Filling the structure to the allocated memory region
                Marshal.StructureToPtr(param, paramPtr, true);

                Marshal.FreeHGlobal(paramPtr);

                //Calling the enumerate function
                int error = PrineraAVSPInvoke.CC_EnumerateAudioDevices(ref param);

                string[] result = null;

                if (error != (int)ClientExceptionMessageKey.SuccessCode)
                {
                    result = new string[0];
                }
                else
                {
                    result = param.Strings.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error when enumerating audio devices", ex);
            }
            finally
            {
                if (ptrArray != null)
                {
                    foreach (var ptr in ptrArray)
                        Marshal.FreeHGlobal(ptr);

                    foreach (var resol in resolutions)
                        Marshal.FreeHGlobal(resol.deviceResolution);
                }
            }
        }

        #endregion

        #region Webcam Resolution

        /// <summary>
        /// One capture format of a webcam. Width, Height, Fps and ColorFmt come from the native
        /// resolution text; Index is the position among the stream-0 formats, and Name is the
        /// display label built from the other fields.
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
        /// Lists the formats of the webcam at position webcam in the native device list, keeping
        /// only stream-0 entries. A native error code gives an empty array. Malformed resolution
        /// text throws during parsing, and that exception surfaces wrapped, because ToArray runs
        /// inside the try block.
        /// </summary>
        public static IEnumerable<CamResolution> EnumerateWebcamResolutions(uint webcam)
        {
            IntPtr[] ptrArray = null;
            PrineraAVSPInvoke.ResolutionData[] resolutions = null;

            try
            {
                //Create a structure to hold the webcam selection parameters
                var param = new PrineraAVSPInvoke.ChooseVideoDeviceParam();

                param.Selected = 0xFFFFFFFE;

                param.ResolutionSelection = 0;

                // Replaces the value set just above with the requested device.
                param.Selected = webcam;

                //Allocating 1024 buffers for the names of all devices
                //each device name have 512 bytes
                ptrArray = new IntPtr[1024];

                resolutions = new PrineraAVSPInvoke.ResolutionData[1024];

                for (int I = 0; I < 1024; I++)
                    ptrArray[I] = Marshal.AllocHGlobal(512);


                for (int I = 0; I < 1024; I++)
                    resolutions[I] = new PrineraAVSPInvoke.ResolutionData(512);

                //Assigning allocated memory to the param variable
                param.DeviceNamePtrArray = ptrArray;
                param.supportedResolutions = resolutions;

                //Alocating memory region to keep the param variable
                var paramPtr = Marshal.AllocHGlobal(Marshal.SizeOf(param));

                //Filling the structure to the allocated memory region
                Marshal.StructureToPtr(param, paramPtr, true);

                Marshal.FreeHGlobal(paramPtr);

                //Calling the enumerate function
                int error = PrineraAVSPInvoke.CC_EnumerateVideoResolutions(ref param);

                if (error != (int)ClientExceptionMessageKey.SuccessCode)
                    return new CamResolution[0];

                //parse strings to new struct
                var parsedStrings = param.Resolutions.Where(x => x.streamIndex == 0).Select(x =>
                {
                    // The text is semicolon-separated as width;height;fps;colour format, so
                    // "1280;720;29.97;NV12" gives 1280, 720, 29.97 and NV12. Fps is parsed with
                    // the invariant culture, so a dot is the decimal separator whatever the user's
                    // locale.
                    string[] parsed = x.ResolutionText.Split(';');

                    return new CamResolution()
                    {
                        Width = int.Parse(parsed[0]),
                        Height = int.Parse(parsed[1]),
                        Fps = float.Parse(parsed[2], System.Globalization.CultureInfo.InvariantCulture),
                        Stream = (int)x.streamIndex,
                        Index = (int)x.resolutionIndex,
                        ColorFmt = parsed[3],
                        IsH264 = x.isH264 == 1
                    };
                }).ToArray();

                //generate name based on that
                for (int I = 0; I < parsedStrings.Length; I++)
                {
                    // Overwrites the native resolutionIndex with the position in this filtered
                    // array, so callers get indexes 0 to n-1 with no gaps.
                    parsedStrings[I].Index = I;
                    // The 0.## format shows 30 as "30" and 29.97 as "29.97", giving labels like
                    // "1280 x 720 29.97 FPS | NV12".
                    parsedStrings[I].Name = string.Format("{0} x {1} {2} FPS | {3}", parsedStrings[I].Width, parsedStrings[I].Height, parsedStrings[I].Fps.ToString("0.##"), parsedStrings[I].ColorFmt);
                }

                return parsedStrings;
            }
            catch (Exception ex)
            {
                throw new Exception("Error when enumerating webcam resolutions", ex);
            }
            finally
            {
                if (ptrArray != null)
                {
                    //Freeing the unmanaged memory used to hold the string array
                    foreach (var ptr in ptrArray)
                        Marshal.FreeHGlobal(ptr);

                    foreach (var resol in resolutions)
                        Marshal.FreeHGlobal(resol.deviceResolution);
                }
            }
        }

        #endregion

        #region Enumeration Helper
        /// <summary>
        /// Looks the name up in the unfiltered device list by exact, case-sensitive match. A
        /// missing name gives 0, the first device, instead of -1, and each call enumerates the
        /// devices again.
        /// </summary>
        public static int GetWebcamIndex(string webcam)
        {
            var webcams = EnumerateVideoDevices().ToArray();

            return Math.Max(0, Array.IndexOf(webcams, webcam)); //if not found then 0
        }

        /// <summary>
        /// Unlike GetWebcamIndex, returns -1 when the name is absent, so callers have to handle
        /// that value themselves.
        /// </summary>
        public static int GetMicIndex(string mic)
        {
            var mics = EnumerateAudioDevices().ToArray();

            return Array.IndexOf(mics, mic); //if not found then -1
        }

        /// <summary>
        /// Returns the position of the first audio device whose name contains "stereo mix" in any
        /// letter case, or -1 when none does.
        /// </summary>
        public static int GetStereoIndex()
        {
            var mics = EnumerateAudioDevices().ToArray();

            for (int I = 0; I < mics.Length; I++)
            {
                var device = mics[I];

                if (device.IndexOf("stereo mix", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    AppComposer.Resolve<ILogger>().Log("RecordingDeviceManager :: Stereo mix index - " + I);

                    return I;
                }
            }

            return -1;
        }

        #endregion

        #region Recording actions

        /// <summary>
        /// Starts a screen capture and returns two flags. Item1 is false if the native start
        /// failed. Without audio, the result is (true, false) as soon as the start call succeeds.
        /// With audio, the method blocks until the native start callback fires; Item1 then becomes
        /// true, and Item2 is true only when the start code was plain success rather than the
        /// performance warning.
        /// </summary>
        public static Tuple<bool, bool> StartScreenRecording(int monitorIndex, PrineraAVSPInvoke.LPRECT rect, bool highQuality, int webcam, IntPtr webcamHandle, int microphone, string file, bool baselineMode = false, string audio = null, int webcamResolution = 0, bool multiStreamSync = false, bool recordSystemAudio = false, string sysAudioFile = null)
        {
            // Two arguments are passed inverted: highQuality true sends false, and multiStreamSync
            // true sends 0. baselineMode becomes 1 or 0.
            var error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_ScreenStartRecording(webcamHandle, file, !highQuality, baselineMode ? 1 : 0, audio, monitorIndex, rect, webcam, microphone, webcamResolution, multiStreamSync ? 0 : 1, recordSystemAudio, sysAudioFile);

            // A performance warning still counts as a successful start, so the recording is not
            // abandoned for it.
            bool SuccessOrNonCriticalPeformanceError = error == ClientExceptionMessageKey.SuccessCode || error == ClientExceptionMessageKey.NonCriticalPerformanceWarning; //Dont stop if just non critical perf warning

            if (SuccessOrNonCriticalPeformanceError == false)
                return new Tuple<bool, bool>(false, false);

            if (audio != null) //if want to synchronize, then wait for success start callback
            {
                var waitForStart = new ManualResetEvent(false);
                bool success = false;

                // The callback is registered and status polling started on a pool thread, so the
                // calling thread is free to wait on the event.
                ThreadPool.QueueUserWorkItem((a) =>
                {
                    var successStartMicrophone = new PrineraAVSPInvoke.CL_Callback((val) =>
                    {
                        success = true;
                        waitForStart.Set();
                        return 0;
                    });

                    PrineraAVSPInvoke.CL_SetCallback(successStartMicrophone);

                    PrineraAVSPInvoke.CL_ScreenGetScreenStartStatusStart();

                    // Keeps the delegate reachable until the status call returns, so the garbage
                    // collector cannot reclaim it while native code may still call it.
                    GC.KeepAlive(successStartMicrophone);
                });

                // No timeout is given, so the caller stays blocked until the callback sets the
                // event.
                waitForStart.WaitOne();

                //Stop waiting for start by calling this function
                PrineraAVSPInvoke.CL_ScreenGetScreenStartStatusStop();

                return new Tuple<bool, bool>(success, error == ClientExceptionMessageKey.SuccessCode);
            }

            return new Tuple<bool, bool>(true, false);
        }

        /// <summary>
        /// Returns true only when the native status is exactly 1.
        /// </summary>
        public static bool IsScreenReady()
        {
            return PrineraAVSPInvoke.CL_GetScreenStartStatus() == 1;
        }

        public static void SetScreenReady()
        {
            PrineraAVSPInvoke.CL_ScreenSetMultiStreamSync(1);
        }

        /// <summary>
        /// Stops the screen recording and, when merge is set, mixes the audio file into the video.
        /// On the merge path the stop result is overwritten and not checked. The return value then
        /// comes only from the merge: it is true once the merged file has replaced video and audio
        /// has been deleted.
        /// </summary>
        public static bool StopScreenRecording(bool merge = false, string video = null, string audio = null)
        {
            var error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_ScreenStopRecording();
                   
            if (merge)
            {
                // The temporary output is created in the video's own directory with a random GUID
                // name, so File.Replace below works within one folder.
                string tempFile = Path.Combine(Path.GetDirectoryName(video), Guid.NewGuid() + ".mp4");

                error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_MediaProcessVoiceOverStart(video, audio, tempFile, 0);

                if (error == ClientExceptionMessageKey.SuccessCode)
                {
                    bool processingComplete = false;

                    var mergeDone = new ManualResetEvent(false);
                    ThreadPool.QueueUserWorkItem((a) =>
                    {
                        var successStartMicrophone = new PrineraAVSPInvoke.CL_Callback((val) =>
                        {
                            // The callback receives a pointer to the current progress as a 32-bit
                            // integer; nothing else happens until that value reaches 100.
                            int percentage = Marshal.ReadInt32(val);

                            if (percentage >= 100)
                            {
                                PrineraAVSPInvoke.CL_MediaProcessVoiceOverStop();

                                try
                                {
                                    // File.Replace swaps the merged file into the video's path. If
                                    // it or the delete throws, the error is logged,
                                    // processingComplete stays false and the method returns false.
                                    File.Replace(tempFile, video, null);
                                    File.Delete(audio);

                                    processingComplete = true;
                                }
                                catch (Exception ex)
                                {
                                    AppComposer.Resolve<ILogger>().Log("RecordingDeviceManager :: Voice-over merge failed - " + ex.Message);
                                }
                                finally
                                {
                                    // The event is set in finally so the waiting caller is
                                    // released whether or not the file swap worked.
                                    mergeDone.Set();
                                }
                            }

                            return 0;
                        });

                        PrineraAVSPInvoke.CL_SetCallback(successStartMicrophone);

                        PrineraAVSPInvoke.CL_MediaProcessGetVoiceOverPercentage();

                        GC.KeepAlive(successStartMicrophone);
                    });

                    // Blocks without a timeout until a progress report of 100 or more arrives.
                    mergeDone.WaitOne();

                    return processingComplete;
                }
                else
                    return false;
            }
            else
                return error == ClientExceptionMessageKey.SuccessCode;
        }

        public static void PauseScreenRecording()
        {
            PrineraAVSPInvoke.CL_ScreenPauseRecording();
        }

        public static void ResumeScreenRecording()
        {
            PrineraAVSPInvoke.CL_ScreenResumeRecording();
        }

        /// <summary>
        /// Starts recording on device deviceIndex; baselineMode and multiStreamSync are converted
        /// as in StartScreenRecording. Only the plain success code counts, so the performance
        /// warning that screen capture accepts returns false here.
        /// </summary>
        public static bool StartWebcamRecording(IntPtr handle, int stream, int resolution, int deviceIndex, int audioDevice, string file, bool baselineMode, bool multiStreamSync, bool recordSystemAudio, string sysAudioFile = null)
        {
            var error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_WebCamStartRecording(handle, file, stream, resolution, deviceIndex, audioDevice, recordSystemAudio, baselineMode ? 1 : 0, multiStreamSync ? 0 : 1, sysAudioFile);

            return error == ClientExceptionMessageKey.SuccessCode;
        }

        public static bool IsWebcamReady(int deviceIndex)
        {
            return PrineraAVSPInvoke.CL_GetWebCamStartStatus(deviceIndex) == 1;
        }

        /// <summary>
        /// Sends 1 for this device, the same value SetScreenReady sends for the screen.
        /// </summary>
        public static void SetWebcamReady(int deviceIndex)
        {
            PrineraAVSPInvoke.CL_WebCamSetMultiStreamSync(1, deviceIndex);
        }

        /// <summary>
        /// startTime receives whatever the native stop wrote into time, or 0 if it wrote nothing.
        /// It is set even when the stop failed, so check the return value before using it.
        /// </summary>
        public static bool StopWebcamRecording(int deviceIndex, out long startTime)
        {
            long time = 0;

            var error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_WebCamStopRecording(deviceIndex, ref time);

            startTime = time;

            return error == ClientExceptionMessageKey.SuccessCode;
        }

        public static bool StartWebcamPreview(IntPtr handle, int stream, int resolution, int deviceIndex)
        {
            var error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_WebCamStartPreview(handle, stream, resolution, deviceIndex);

            return error == ClientExceptionMessageKey.SuccessCode;
        }

        public static bool StopWebcamPreview(int deviceIndex)
        {
            var error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_WebCamStopPreview(deviceIndex);

            return error == ClientExceptionMessageKey.SuccessCode;
        }

        public static void PauseWebcamRecording(int device)
        {
            PrineraAVSPInvoke.CL_WebCamPauseRecording(device);
        }

        public static void ResumeWebcamRecording(int device)
        {
            PrineraAVSPInvoke.CL_WebCamResumeRecording(device);
        }

        /// <summary>
        /// Reads the device's symbolic name into a 512-byte unmanaged buffer. The native return
        /// value is ignored, and the string is read as ANSI up to the first null byte. The buffer
        /// is freed even if the read throws.
        /// </summary>
        public static string GetWebcamSymbolicName(int device)
        {
            const int BufferLength = 512;

            IntPtr buffer = Marshal.AllocHGlobal(BufferLength);

            try
            {
                PrineraAVSPInvoke.CL_GetWebCamSymbolicName(device, buffer);

                return Marshal.PtrToStringAnsi(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// isLost starts false, so the method reports false unless the native call sets it.
        /// </summary>
        public static bool IsWebcamAudioDeviceLost(int device)
        {
            bool isLost = false;

            PrineraAVSPInvoke.CL_WebCamCheckAudioDeviceLost(ref isLost, device);

            return isLost;
        }

        /// <summary>
        /// Only the plain success code counts as started.
        /// </summary>
        public static bool StartVoiceRecording(int deviceIndex, string file, bool recordSystemAudio, string sysAudioFile)
        {
            var error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_VoiceStartRecording(file, deviceIndex, recordSystemAudio, sysAudioFile);

            return error == ClientExceptionMessageKey.SuccessCode;
        }

        public static bool StopVoiceRecording()
        {
            var error = (ClientExceptionMessageKey)PrineraAVSPInvoke.CL_VoiceStopRecording();

            return error == ClientExceptionMessageKey.SuccessCode;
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
        /// Starts capture on the device with no output file and feeds its level into VolumeLevel
        /// through the native callback. StopVoicePreview ends it with the same stop call used for a
        /// voice recording.
        /// </summary>
        public static void StartVoicePreview(int deviceIndex)
        {
            //just start recording audio without file path
            MuteAudio(false, deviceIndex);

            PrineraAVSPInvoke.CL_VoiceStartRecording(null, deviceIndex, false, null);

            ThreadPool.QueueUserWorkItem((a) =>
            {
                // The delegate is kept in a static field so it stays reachable after this work
                // item finishes, while native code may still call it.
                _audioVolCallback = new PrineraAVSPInvoke.CL_Callback(AudioVolumeCallback);

                PrineraAVSPInvoke.CL_SetCallback(_audioVolCallback);
                PrineraAVSPInvoke.CL_VoiceGetVolumeLevel();
            });
        }

        public static void StopVoicePreview()
        {
            PrineraAVSPInvoke.CL_VoiceStopRecording();
        }

        /// <summary>
        /// Sends 1 for true and 0 for false; StartVoicePreview uses it to unmute the device before
        /// starting.
        /// </summary>
        public static void MuteAudio(bool mute, int deviceIndex)
        {
            PrineraAVSPInvoke.CL_Mute(mute ? 1 : 0, deviceIndex);
        }

        /// <summary>
        /// Holds the volume-level delegate for the life of the class; each call to
        /// StartVoicePreview replaces it.
        /// </summary>
        static PrineraAVSPInvoke.CL_Callback _audioVolCallback;

        /// <summary>
        /// Holds the last value written by AudioVolumeCallback. It is 0 before any reading and
        /// keeps its last value after the preview stops.
        /// </summary>
        public static int VolumeLevel { get; private set; }

        static int AudioVolumeCallback(IntPtr val)
        {
            // Reads a 32-bit integer from the pointer the native side passes; like the other
            // callbacks in this class, it returns 0.
            VolumeLevel = Marshal.ReadInt32(val);

            return 0;
        }

        #endregion
    }
}
