/*
 * Implements the recording contract as a thin adapter: each operation writes a log line and
 * forwards to the static RecordingDeviceManager. The window handle given at construction is passed
 * to the manager in place of the caller's handle; for screen recording this happens only when the
 * caller's handle is nonzero. One instance serves every call, so the cached webcam symbolic name
 * is shared by all clients and replaced by each webcam start. Show applies its window changes
 * through the form's UI thread.
 */
using System;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using Prinera.Utilities.PInvoke;

namespace Prinera.RecordingProcess
{
    /// <summary>
    /// Single instance mode is required because Server passes a ready-made object to ServiceHost,
    /// and that object and its fields then serve all calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RecordingServer : IRecordingServer
    {
        /// <summary>
        /// Window handle from the hosting process, forwarded to the device manager by the start
        /// methods.
        /// </summary>
        private IntPtr _handle;

        public RecordingServer(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// Symbolic name of the most recently started webcam; it stays null until
        /// StartWebcamRecording has run.
        /// </summary>
        private string webcamDbcc;

        public bool StartWebcamRecording(IntPtr handle, int stream, int resolution, int deviceIndex, int audioDevice, string file, bool baselineMode, bool multiStreamSync, bool recordSystemAudio, string systemAudioFile)
		{
            AppContext.Logger.Log("StartWebcamRecording");
            AppContext.Logger.Log("StartWebcamRecording - Device Index = " + deviceIndex);
            AppContext.Logger.Log("StartWebcamRecording - File = " + file);
            AppContext.Logger.Log("StartWebcamRecording - MultiStream = " + multiStreamSync);
			bool started = RecordingDeviceManager.StartWebcamRecording(_handle, stream, resolution, deviceIndex, audioDevice, file, baselineMode, multiStreamSync, recordSystemAudio, systemAudioFile);
			// The name is read after the start call whether or not the start succeeded, so a
			// failed start still replaces the cached value.
			webcamDbcc = RecordingDeviceManager.GetWebcamSymbolicName(deviceIndex);
			return started;
        }

        public bool IsWebcamReady(int deviceIndex)
        {
            AppContext.Logger.Log("IsWebcamReady - " + deviceIndex);
            return RecordingDeviceManager.IsWebcamReady(deviceIndex);
        }

        public void SetWebcamReady(int deviceIndex)
        {
            AppContext.Logger.Log("SetWebcamReady - " + deviceIndex);
            RecordingDeviceManager.SetWebcamReady(deviceIndex);
        }

        public bool StopWebcamRecording(int deviceIndex)
        {
            AppContext.Logger.Log("StopWebcamRecording - " + deviceIndex);
            long frames = 0;
            // The manager's frame count is dropped here; only the success flag reaches the client.
            return RecordingDeviceManager.StopWebcamRecording(deviceIndex, out frames);
        }

        public bool StartWebcamPreview(IntPtr handle, int stream, int resolution, int deviceIndex)
        {
            AppContext.Logger.Log("StartWebcamPreview - " + deviceIndex);
            return RecordingDeviceManager.StartWebcamPreview(_handle, stream, resolution, deviceIndex);
        }

        public bool StopWebcamPreview(int deviceIndex)
        {
            AppContext.Logger.Log("StopWebcamPreview - " + deviceIndex);
            return RecordingDeviceManager.StopWebcamPreview(deviceIndex);
        }

        public void PauseWebcamRecording(int device)
        {
            AppContext.Logger.Log("PauseWebcamRecording - " + device);
            RecordingDeviceManager.PauseWebcamRecording(device);
        }

        public void ResumeWebcamRecording(int device)
		{
            AppContext.Logger.Log("ResumeWebcamRecording - " + device);
            RecordingDeviceManager.ResumeWebcamRecording(device);
        }

        public Tuple<bool, bool> StartScreenRecording(int monitorIndex, PrineraAVSPInvoke.LPRECT rect, bool highQuality, int webcam, IntPtr webcamHandle, int microphone, string file, bool baselineMode, string audio, int webcamResolution, bool multiStreamSync, bool recordSystemAudio, string systemAudioFile)
        {
            AppContext.Logger.Log("StartScreenRecording");
            // A zero webcam handle is passed through as zero, while any nonzero handle from the
            // caller becomes _handle.
            return RecordingDeviceManager.StartScreenRecording(monitorIndex, rect, highQuality, webcam, webcamHandle == IntPtr.Zero ? webcamHandle : _handle, microphone, file, baselineMode, audio, webcamResolution, multiStreamSync, recordSystemAudio, systemAudioFile);
        }

        public bool IsScreenReady()
        {
            AppContext.Logger.Log("IsScreenReady");
            return RecordingDeviceManager.IsScreenReady();
        }

        public void SetScreenReady()
        {
            AppContext.Logger.Log("SetScreenReady");
            RecordingDeviceManager.SetScreenReady();
        }

        public bool StopScreenRecording(bool merge, string video, string audio)
        {
            AppContext.Logger.Log("StopScreenRecording");
            return RecordingDeviceManager.StopScreenRecording(merge, video, audio);
        }

        public void PauseScreenRecording()
		{
            AppContext.Logger.Log("PauseScreenRecording");
            RecordingDeviceManager.PauseScreenRecording();
        }

        public void ResumeScreenRecording()
		{
            AppContext.Logger.Log("ResumeScreenRecording");
            RecordingDeviceManager.ResumeScreenRecording();
        }

        public void Show(bool show, string title, int width, int height, int localIndex)
        {
			Form form = AppContext.MainWindow;
            // The form is changed through BeginInvoke so the work runs on the form's UI thread,
            // and this operation returns before that work is done.
            form.BeginInvoke(new Action(() =>
            {
                if (show)
                {
                    AppContext.Logger.Log("Show Window");
                    form.Text = title;
                    form.Width = width;
                    form.Height = height;
                    form.Opacity = 1;

                    form.Show();
                    Rectangle screen = Screen.GetWorkingArea(form);
                    // The form is right-aligned in the working area and stacked upward by
                    // localIndex with a 120-pixel margin. For example, with a bottom of 1040 and a
                    // height of 240, index 0 puts the top at 680 and index 1 at 440.
                    form.Location = (new Point(screen.Right - form.Width, screen.Bottom - (form.Height * (localIndex+1)) - 120));
                    form.Activate();
                }
                else
                {
                    AppContext.Logger.Log("Hide Window");
                    // Opacity is zeroed as well as hiding the form, and the show branch restores
                    // it to 1.
                    form.Opacity = 0;
                    form.Hide();
                }
            }), null);
        }

        public string GetWebcamSymbolicName(int device)
        {
            // Returns the name cached by the latest StartWebcamRecording, whatever device is asked
            // for.
            return webcamDbcc;
        }

        public bool IsWebcamAudioDeviceLost(int device)
        {
            return RecordingDeviceManager.IsWebcamAudioDeviceLost(device);
        }
    }
}
