/*
 * Keeps a fixed set of RecordingServer objects. Each one starts its own recording process and
 * talks to it through a WCF named-pipe channel that implements IRecordingServer. Create builds the
 * pool and stores it in the static Instance. The constructor launches every process at once. Take
 * moves an idle server from the concurrent queue into the _used list, and Free moves it back. A
 * caller holds a server between Take and Free and drives recording through its Channel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Prinera.ClientServerShared;
using Prinera.Utilities.PInvoke;
using Prinera.Utilities;

namespace Prinera.Client.Model
{
    public class RecordingPool
    {
        
        # region Private Fields
        /// <summary>
        /// Idle servers waiting to be handed out by Take.
        /// </summary>
        private readonly ConcurrentQueue<RecordingServer> _servers;
        /// <summary>
        /// Servers handed out and not yet freed. It is a plain List, and Take and Free are the only
        /// shown code that changes it.
        /// </summary>
        private readonly List<RecordingServer> _used;
        # endregion
        
        # region Public Parametric Constructor
        /// <summary>
        /// Server ids run from 1 to processes. With processes = 2, the log folders are Log\Process1
        /// and Log\Process2 under the user working directory. With zero or a negative count, no
        /// process starts and Take returns null.
        /// </summary>
        public RecordingPool(int processes, string userWorkingDirectory, string mediaDir)
        {
            _servers = new ConcurrentQueue<RecordingServer>();
            _used = new List<RecordingServer>();

            var logFolder = Path.Combine(userWorkingDirectory, "Log");

            for (var i = 0; i < processes; i++)
            {
                var processId = i + 1;
                var serverLogFolder = Path.Combine(logFolder, "Process" + processId);
                // CreateDirectory also succeeds when the folder already exists, so restarting with
                // the same directory works.
                Directory.CreateDirectory(serverLogFolder);
                _servers.Enqueue(new RecordingServer(processId.ToString(CultureInfo.InvariantCulture), serverLogFolder, mediaDir));
            }
        }
        #endregion

        # region Singleton Implementation
        public static RecordingPool Instance { get; private set; }

        public static void Create(int processes, string userWorkingDirectory, string mediaDir)
        {
            // Each call builds a fresh pool and starts its processes. The previous Instance is
            // replaced, and this code does nothing to its processes.
            Instance = new RecordingPool(processes, userWorkingDirectory, mediaDir);
        }
        #endregion
        

        # region Public Methods
        public RecordingServer Take()
        {
            RecordingServer server;

            // Returns null when every server is in use; callers must handle that.
            if (_servers.TryDequeue(out server))
            {
                _used.Add(server);
                return server;
            }

            return null;
        }

        public void Free(RecordingServer server)
        {
            // A server that is not in _used is ignored, so freeing the same server twice does not
            // enqueue it twice.
            if (!_used.Remove(server)) return;
            _servers.Enqueue(server);
            // Clears the previous holder's close handler so it is not called after another caller
            // takes this server.
            server.OnChannelClosed = null;
        }

        public void Cleanup()
        {
        }
        #endregion
        
        # region IRecordingServer Interface
        /// <summary>
        /// WCF contract that the recording process serves on its named pipe. Webcam calls are
        /// addressed by device index, and screen calls act on the single screen recording of that
        /// process.
        /// </summary>
        [ServiceContract]
        public interface IRecordingServer
        {
            [OperationContract]
            bool StartWebcamRecording(IntPtr handle, int stream, int resolution, int deviceIndex, int audioDevice, string file, bool baselineMode, bool multiStreamSync, bool recordSystemAudio, string systemAudioFile);

            [OperationContract]
            bool IsWebcamReady(int deviceIndex);

            [OperationContract]
            void SetWebcamReady(int deviceIndex);

            [OperationContract]
            bool StopWebcamRecording(int deviceIndex);

            [OperationContract]
            bool StartWebcamPreview(IntPtr handle, int stream, int resolution, int deviceIndex);

            [OperationContract]
            bool StopWebcamPreview(int deviceIndex);

            [OperationContract]
            void PauseWebcamRecording(int device);

            [OperationContract]
            void ResumeWebcamRecording(int device);

            [OperationContract]
            bool IsWebcamAudioDeviceLost(int device);

            [OperationContract]
            Tuple<bool, bool> StartScreenRecording(int monitorIndex, PrineraAVSPInvoke.LPRECT rect, bool highQuality, int webcam, IntPtr webcamHandle, int microphone,
                string file, bool baselineMode, string audio, int webcamResolution, bool multiStreamSync, bool recordSystemAudio, string systemAudioFile);

            [OperationContract]
            bool IsScreenReady();

            [OperationContract]
            void SetScreenReady();

            [OperationContract]
            bool StopScreenRecording(bool merge, string video, string audio);

            [OperationContract]
            void PauseScreenRecording();

            [OperationContract]
            void ResumeScreenRecording();

            [OperationContract]
            void Show(bool show, string title, int width, int height, int localIndex);

            [OperationContract]
            string GetWebcamSymbolicName(int device);
        }
        #endregion

        /// <summary>
        /// Wraps one child recording process and the WCF proxy used to control it. The process id,
        /// pipe name and log folder all come from ID.
        /// </summary>
        public class RecordingServer
        {
            public RecordingServer(string serverId, string logfoler, string mediaDir)
            {
                const string q = "\"";
                ID = serverId;
                // The child receives four quoted arguments in this order: the server id, its log
                // folder, the media directory and the id of this client process. Quoting keeps
                // paths that contain spaces as single arguments.
                Process = Process.Start("Prinera.RecordingProcess.exe", q + ID + q + " " + q + logfoler + q + " " + q + mediaDir + q + " " + q + Process.GetCurrentProcess().Id + q);

                // Waits half a second after launch before the channel is built.
                Thread.Sleep(500);

                // Unsecured named-pipe binding with streamed transfer and no send timeout. The
                // address ends in the server id, so the child must listen on PrineraRecServer_
                // plus the same id.
                var cf = new ChannelFactory<IRecordingServer>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None) {SendTimeout = TimeSpan.MaxValue, TransferMode = TransferMode.Streamed},
                     "net.pipe://localhost/PrineraRecServer_" + ID);

                // OnChannelClosed is read when the factory closes, not when this handler is
                // attached, so a handler assigned later by Take's caller is still called.
                cf.Closed += (sender, args) =>
                {
                    if (OnChannelClosed != null) OnChannelClosed();
                };

                Channel = cf.CreateChannel();
                (Channel as IContextChannel).OperationTimeout = TimeSpan.MaxValue;
            }

            public Process Process { get; private set; }
            public IRecordingServer Channel { get; private set; }

            public string ID { get; private set; }


            /// <summary>
            /// Set by the current holder and cleared by RecordingPool.Free.
            /// </summary>
            public Action OnChannelClosed { get; set; }
        }
    }

}
