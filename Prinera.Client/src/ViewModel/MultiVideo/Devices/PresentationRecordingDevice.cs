/*
 * Records a presentation through a PresentationRecorder that is built and set running in the
 * constructor, before StartRecording is ever called. The lifecycle hooks map directly onto the
 * recorder's start, pause, resume and stop.
 */
using Prinera.Contracts.Metadata;
using Prinera.UI.Core.PowerPoint;
using System;
using System.Windows;
using System.IO;
using System.Windows.Media;
using Prinera.Client.ViewModel.Edit;

namespace Prinera.Client.ViewModel.MultiVideo.Devices
{
    public class PresentationRecordingDevice : AbstractDevice
    {
        readonly PresentationRecorder _recorder;

        public PresentationRecordingDevice(string presentation, string session) : base(session)
        {
            MediaType = MediaType.Presentation;
            // Removes the extension, so the recorder gets a base path; for example,
            // <storage>/s1/<guid>.mp4 becomes <storage>/s1/<guid>.
            _file = Path.GetDirectoryName(_file) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(_file);
            // DPI scale comes from the main window's device transform. M11 and M22 are the
            // horizontal and vertical factors, for example 1.5 at 144 DPI. Both stay 1 when the
            // window has no presentation source.
            var source = PresentationSource.FromVisual(Application.Current.MainWindow);
            double dpiFactorX = 1;
            double dpiFactorY = 1;
            if (source != null)
            {
                dpiFactorX = source.CompositionTarget.TransformToDevice.M11;
                dpiFactorY = source.CompositionTarget.TransformToDevice.M22;
            }
            _recorder = new PresentationRecorder(presentation, _file, new Tuple<double, double>(dpiFactorX, dpiFactorY));
            _recorder.Run();
        }

        protected override void OnStartRecording()
        {
            _recorder.StartRecording();
        }

        protected override void OnPauseRecording()
        {
            _recorder.Pause();
        }

        protected override void OnResumeRecording()
        {
            _recorder.Resume();
        }

        protected override void OnCancelRecording()
        {
            _recorder.StopRecording();
            // After stopping, the extension-less recording path is removed through
            // MediaReplicator's directory delete.
            MediaReplicator.DiretorySafeDelete(_file, 0, 0);
        }

        protected override void OnSaveRecording()
        {
            _recorder.StopRecording();
        }
    }
}
