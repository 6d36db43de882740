/*
 * Base class for recording devices. The constructor gives each instance a new GUID recording ID,
 * makes sure a folder for the session exists under the configured media storage location, and sets
 * the output path to that ID plus ".mp4". It also decides whether system audio is captured to a
 * side file. The public Start, Pause, Resume, Save and Cancel methods check a small start/pause
 * state and then call the abstract On* hooks that subclasses implement. MixAudio runs after a
 * recording and merges the side audio into the output file in place.
 */
using Prinera.Client.ViewModel.Edit;
using Prinera.Contracts;
using Prinera.Contracts.Metadata;
using Prinera.Contracts.Utilities;
using Prinera.UI.Core;
using System;
using System.IO;

namespace Prinera.Client.ViewModel.MultiVideo.Devices
{
    public abstract class AbstractDevice : IRecordingDevice
    {
        /// <summary>
        /// Set by StartRecording and never cleared, so one instance can be started only once.
        /// </summary>
        private bool _started;
        private bool _paused;
        /// <summary>
        /// Subclasses may rewrite this path; PresentationRecordingDevice removes its extension.
        /// </summary>
        protected string _file;

        public MediaType MediaType { get; protected set; }
        public int Device { get; protected set; }
        public string RecordingID { get; protected set; }
        public string SessionID { get; protected set; }
        public string OutputFile { get { return _file; } }
        public bool HighQuality { get; protected set; }
        public string DeviceName { get; set; }
        public long StartTime { get; set; }
        public bool ForceBaseline { get; set; }
        public bool IsMultiVideo { get; set; }
        public bool MultiProcess { get; set; }

        public bool RecordSystemAudio { get; set; }
        public string SystemAudioSource { get; private set; }

        protected AbstractDevice(string session)
        {
            SessionID = session;
            RecordingID = Guid.NewGuid().ToString();
            // For example, session "s1" gives <storage>/s1/<guid>.mp4.
            string directory = Path.Combine(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"), session);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            _file = Path.Combine(directory, RecordingID + ".mp4");

            var osVersion = Environment.OSVersion;
            // On OS version 6.1, system audio is turned off whatever the settings say.
            if (osVersion.Version.Major == 6 && osVersion.Version.Minor == 1)
                RecordSystemAudio = false;
            else
            {
                var partner = new DeploymentSettings().Partner;
                // Otherwise system audio needs both the MIX_AUDIO setting and a deployment partner
                // that is one of the three listed.
                RecordSystemAudio = AppSettings.Instance.GetValue<bool>("MIX_AUDIO") && (partner == Prinera.Contracts.Deployment.PartnerNames.Sony || partner == Prinera.Contracts.Deployment.PartnerNames.Fluke || partner == Prinera.Contracts.Deployment.PartnerNames.NORRELIX);
            }

            // The side file sits next to the output as <guid>_mix.mp4. It stays null when system
            // audio is off, and MixAudio then does nothing.
            if (RecordSystemAudio)
                SystemAudioSource = Path.Combine(directory, RecordingID + "_mix.mp4");
            else
                SystemAudioSource = null;
        }

        protected abstract void OnStartRecording();
        protected abstract void OnPauseRecording();
        protected abstract void OnResumeRecording();
        protected abstract void OnCancelRecording();
        protected abstract void OnSaveRecording();

        /// <summary>
        /// Pausing before start throws. A second pause is a no-op, so OnPauseRecording runs once
        /// per pause.
        /// </summary>
        public void PauseRecording()
        {
            if (!_started)
                throw new InvalidOperationException("No recording to pause");
            if (_paused)
                return;
            _paused = true;
            OnPauseRecording();
        }

        /// <summary>
        /// Resume is only forwarded while paused, which matches the pause guard.
        /// </summary>
        public void ResumeRecording()
        {
            if (!_started)
                throw new InvalidOperationException("No recording to resume");
            if (!_paused)
                return;
            _paused = false;
            OnResumeRecording();
        }

        /// <summary>
        /// Save checks only that recording started. Neither a paused state nor an earlier save
        /// stops it.
        /// </summary>
        public void SaveRecording()
        {
            if (!_started)
                throw new InvalidOperationException("No recording to save");
            OnSaveRecording();
        }

        /// <summary>
        /// Cancel has no start check, so it calls the hook even on a device that never started. It
        /// then deletes every file in the output folder whose name begins with the recording ID,
        /// such as &lt;guid&gt;.mp4, &lt;guid&gt;_mix.mp4 and &lt;guid&gt;_org.mp4.
        /// </summary>
        public void CancelRecording()
        {
            OnCancelRecording();
            var filename = Path.GetFileNameWithoutExtension(_file);
            var items = Directory.EnumerateFiles(Path.GetDirectoryName(_file), filename + "*.*");
            foreach (var item in items)
                if (File.Exists(item))
                    File.Delete(item);
        }

        public void StartRecording()
        {
            if (_started)
                throw new InvalidOperationException("Recording already started. Cannot start again.");
            _started = true;
            OnStartRecording();
        }

        /// <summary>
        /// The default reports ready at once and the token is a no-op. Screen and webcam devices
        /// override both to ask their recording channel.
        /// </summary>
        public virtual bool IsStreamReady()
        {
            return true;
        }

        public virtual void SetMultiVideoToken()
        {
        }

        /// <summary>
        /// Blocks the calling thread until the editor reports progress of 100 or more. The
        /// callback, which may be null, gets each intermediate value and then 100.
        /// </summary>
        public void MixAudio(Action<int> callback)
        {
            if (!RecordSystemAudio) return;

            System.Threading.ManualResetEvent resetEvent = new System.Threading.ManualResetEvent(false);
            string outMedia = Path.Combine(Path.GetDirectoryName(OutputFile), Guid.NewGuid().ToString() + "_out.mp4");

            //Agregamos el Audio del sistema al Archivo...
            EditSingleMedia editor = new EditSingleMedia();
            editor.ProgressChanged += (s, e) =>
            {
                if (editor.Progress >= 100)
                {
                    if (callback != null)
                        callback(100);
                    resetEvent.Set();
                }
                else if (callback != null)
                    callback(editor.Progress);
            };
            editor.MixAudio(OutputFile, SystemAudioSource, outMedia);
            // The file moves below must wait for this signal, because the editor is still writing
            // outMedia until then.
            resetEvent.WaitOne();

            // The unmixed original is kept as <name>_org.mp4, and the mixed file then takes the
            // original name, so OutputFile ends up pointing at the mixed result.
            string newOrgFilePath = Path.Combine(Path.GetDirectoryName(OutputFile), Path.GetFileNameWithoutExtension(OutputFile) + "_org.mp4");
            File.Move(OutputFile, newOrgFilePath);
            File.Move(outMedia, OutputFile);
        }
    }
}
