/*
 * Hosts one RecordingServer on a local named pipe whose address ends in the given uid, and closes
 * it on request.
 */
using System;
using System.ServiceModel;

namespace Prinera.RecordingProcess
{
    public class Server
    {
        private ServiceHost _recSvc;

        public void StartServer(string uid, IntPtr handle)
        {
            var recSvc = new RecordingServer(handle);

            _recSvc = new ServiceHost(recSvc);
            // Transport security is off, the receive timeout is int.MaxValue milliseconds (about
            // 24.8 days), and messages are streamed.
            _recSvc.AddServiceEndpoint(typeof(IRecordingServer), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None) { ReceiveTimeout = TimeSpan.FromMilliseconds(int.MaxValue), TransferMode = TransferMode.Streamed }, "net.pipe://localhost/PrineraRecServer_" + uid);
            _recSvc.Open();
        }

        public void StopServer()
        {
            _recSvc.Close();
            _recSvc = null;
        }
    }
}
