/*
 * P/Invoke declarations for the native PrineraAVS.dll, all using the cdecl calling convention.
 * They cover settings and device enumeration, screen recording, webcam preview and recording by
 * device index, voice recording, media queries and media processing jobs. Each processing job has
 * a Start call, a percentage query and a Stop call. The device structs inline fixed arrays of 1024
 * entries, and Count tells how many of them are valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Prinera.Utilities.PInvoke
{
    /// <summary>
    /// Binding of the native capture and media engine. Calls return 0 on success.
    /// </summary>
    public static class PrineraAVSPInvoke
    {
        /// <summary>
        /// One library name is used for every import below; it is loaded on the first call.
        /// </summary>
        private const string Dll = "PrineraAVS.dll";

        /// <summary>
        /// Cdecl delegate that the native side calls back. The instance passed to CL_SetCallback
        /// must stay referenced from managed code for as long as native code may call it, or the
        /// garbage collector can free it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CL_Callback(IntPtr value);

        /// <summary>
        /// Because this is a class and not a struct, it is passed as a pointer, and passing null
        /// sends a null pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class LPRECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// With no CharSet given, the string fields are marshaled as pointers to ANSI strings for
        /// the duration of the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PrineraSettingsParam
        {
            public string logFileDirectory;
            public string mediaDirectory;
            public string qtFastStartExecDirectory;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ResolutionData
        {
            /// <summary>
            /// Points to a buffer into which the native side writes a zero-terminated ANSI string.
            /// </summary>
            public IntPtr deviceResolution;
            public uint streamIndex;
            public uint resolutionIndex;
            public int isH264;

            public ResolutionData(int size)
            {
                // Allocates unmanaged memory of the given size; the caller owns it and releases it
                // with Marshal.FreeHGlobal.
                deviceResolution = Marshal.AllocHGlobal(size);
            }

            /// <summary>
            /// Reads the text up to the terminating zero; a zero pointer gives null.
            /// </summary>
            public string ResolutionText => Marshal.PtrToStringAnsi(deviceResolution);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ChooseVideoDeviceParam
        {
            public uint Selected;
            public uint ResolutionSelection;
            public int Count;
            /// <summary>
            /// ByValArray places the pointers inline in the struct, so the native side sees one
            /// flat block of 1024 entries.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] DeviceNamePtrArray;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public ResolutionData[] supportedResolutions;

            /// <summary>
            /// Takes the first Count name pointers, reads each as an ANSI string, and copies the
            /// result into an array. A Count above 1024 stops at the array's end, and zero or a
            /// negative Count gives an empty list.
            /// </summary>
            public IEnumerable<string> Devices => DeviceNamePtrArray.Take(Count).Select(p => Marshal.PtrToStringAnsi(p)).ToArray();
            /// <summary>
            /// The same names as Devices, under the name that the audio struct also uses.
            /// </summary>
            public IEnumerable<string> Strings => Devices;
            /// <summary>
            /// Is cut at Count, the same number that limits the device names.
            /// </summary>
            public IEnumerable<ResolutionData> Resolutions => supportedResolutions.Take(Count).ToArray();
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ChooseAudioDeviceParam
        {
            public uint Selected;
            public int Count;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] DeviceNamePtrArray;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public ResolutionData[] supportedResolutions;

            /// <summary>
            /// In this struct, Count follows Selected directly because there is no
            /// ResolutionSelection, so its layout differs from the video struct.
            /// </summary>
            public IEnumerable<string> Strings => DeviceNamePtrArray.Take(Count).Select(p => Marshal.PtrToStringAnsi(p)).ToArray();
        }

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CC_InitSettings(ref PrineraSettingsParam param);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CC_EnumerateVideoDevices(ref ChooseVideoDeviceParam param);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CC_EnumerateAudioDevices(ref ChooseAudioDeviceParam param);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CC_EnumerateVideoResolutions(ref ChooseVideoDeviceParam param);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CC_RearrangeMoovMDat(string file);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_InitWebcamObjects();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ReleaseFileHandles();
        /// <summary>
        /// Registers the delegate that native code calls back; see CL_Callback for how long it must
        /// stay referenced.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_SetCallback(CL_Callback callback);

        /// <summary>
        /// Strings are marshaled as ANSI and each bool as a 4-byte Win32 BOOL, the defaults for
        /// DllImport; rect goes as a pointer.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenStartRecording(IntPtr webcamHandle, string file, bool lowQuality, int baselineMode, string audio, int monitorIndex, LPRECT rect, int webcam, int microphone, int webcamResolution, int multiStreamSync, bool recordSystemAudio, string systemAudioFile);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenGetScreenStartStatusStart();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenGetScreenStartStatusStop();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_GetScreenStartStatus();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenSetMultiStreamSync(int sync);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenStopRecording();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenPauseRecording();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenResumeRecording();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ResizeScreenVideo();
        /// <summary>
        /// The lost flag is written back through the pointer as a 4-byte BOOL.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenCheckVideoDeviceLost(IntPtr deviceInterface, ref bool lost);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_ScreenCheckAudioDeviceLost(ref bool lost);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_WebCamStartPreview(IntPtr handle, int stream, int resolution, int deviceIndex);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_WebCamStopPreview(int deviceIndex);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_WebCamStartRecording(IntPtr handle, string file, int stream, int resolution, int deviceIndex, int audioDevice, bool recordSystemAudio, int baselineMode, int multiStreamSync, string systemAudioFile);
        /// <summary>
        /// The native side writes the 64-bit time value back through the reference.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_WebCamStopRecording(int deviceIndex, ref long time);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_WebCamPauseRecording(int deviceIndex);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_WebCamResumeRecording(int deviceIndex);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_GetWebCamStartStatus(int deviceIndex);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_WebCamSetMultiStreamSync(int sync, int deviceIndex);
        /// <summary>
        /// The buffer is unmanaged memory that the caller allocates and the native side writes
        /// into.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_GetWebCamSymbolicName(int deviceIndex, IntPtr buffer);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_WebCamCheckAudioDeviceLost(ref bool lost, int deviceIndex);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_VoiceStartRecording(string file, int deviceIndex, bool recordSystemAudio, string systemAudioFile);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_VoiceStopRecording();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_VoicePauseRecording();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_VoiceResumeRecording();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_VoiceGetVolumeLevel();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_VoiceCheckDeviceLost(ref bool lost);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_Mute(int mute, int deviceIndex);

        /// <summary>
        /// This call and the next return a double value instead of a status code.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern double CL_MediaGetDuration(string file);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern double CL_MediaGetAverageFrameRate(string file);
        /// <summary>
        /// Width and height are written back through their references.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaGetDimensions(string file, ref uint width, ref uint height);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaGetKeyframeTimeStamp(string file, ref double time, ref double keyframe);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaGenerateThumbNailSeries(string file, uint width, uint height, int count);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessCheckMP4file(string file);

        /// <summary>
        /// The int array is passed as a pointer to its first element, and count gives the number of
        /// entries to read.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessTrimStart(string file, string outFile, int[] timeStamps, int count);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessGetTrimPercentage();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessTrimStop(string outFile);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessAddSlidesStart(string file, string outFile, string titleImage, string creditsImage, string slide3, string slide4);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessGetAddSlidePercentage();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessAddSlidesStop(string outFile);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessAddBackgroundMusicStart(string video, string music, string outFile, int start, int volume);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessGetBackgroundMusicPercentage();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessAddBackgroundMusicStop(string outFile);
        /// <summary>
        /// Unlike the other Stop calls, CL_MediaProcessVoiceOverStop below takes no output file.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessVoiceOverStart(string video, string audio, string outFile, int flags);
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessGetVoiceOverPercentage();
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)] public static extern int CL_MediaProcessVoiceOverStop();
    }
}
