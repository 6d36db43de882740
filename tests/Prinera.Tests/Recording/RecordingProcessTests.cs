/*
 * Exercises the recording process end to end. A shared fixture builds one RecordingPool under a
 * unique temp root with a Media folder. Pooled tests take a server, hand it straight back, and
 * wait for its log to report the IPC server. They then drive its channel through Call, which
 * retries transient pipe resets. The remaining tests start the executable directly with a
 * throwaway parent, to check the parent-exit watch and argument handling. Disposing the fixture
 * kills each server still pooled and deletes the whole root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Prinera.Client.Model;
using Prinera.Utilities.PInvoke;
using Xunit;

namespace Prinera.Tests.Recording
{
    // Recording processes under Mono and Xvfb, started and reached by the client's RecordingPool.
    public sealed class RecordingPoolFixture : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form gives 32 hex digits, so each fixture gets its own logs and media
        /// and never reads another run's files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "prinera-rec-" + Guid.NewGuid().ToString("N"));
        public readonly RecordingPool Pool;

        public RecordingPoolFixture()
        {
            // Field initializers run before this body, so Root is already set when Media is read
            // here.
            Pool = new RecordingPool(2, Root, Media);
        }

        /// <summary>
        /// Derived from Root on each read. The directory itself is created by the test class
        /// constructor, not by the fixture.
        /// </summary>
        public string Media => Path.Combine(Root, "Media");

        // the log once the server has opened its pipe, or what there is after 20 s
        public static string ServerLog(string dir)
        {
            // Up to 100 polls 200 ms apart gives the 20 s limit. Every file is reread on each
            // poll, and the log is returned whether or not the marker appeared, so the caller's
            // assertion shows what was written.
            for (var i = 0; i < 100 && !Log(dir).Contains("IPC Server Started"); i++) Thread.Sleep(200);
            return Log(dir);
        }

        /// <summary>
        /// Concatenates every file in the folder in the order Directory.GetFiles returns them. A
        /// folder that does not exist yet gives "".
        /// </summary>
        public static string Log(string dir)
        {
            var text = "";
            // FileShare.ReadWrite lets the file be opened while the server process still holds it
            // open for writing.
            foreach (var file in Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0])
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    text += reader.ReadToEnd();
            return text;
        }

        // Mono's pipe listener closes its socket after each reply, so a call made in that moment is reset before it is sent: send it again.
        public static T Call<T>(Func<T> call)
        {
            // The filter only catches while i < 10. That allows 11 attempts in all, 100 ms apart,
            // before the last IOException escapes; any other exception escapes at once.
            for (var i = 0; ; i++)
                try { return call(); }
                catch (IOException) when (i < 10) { Thread.Sleep(100); }
        }

        public void Dispose()
        {
            // Take is looped until it returns null, so servers the tests handed back with Free are
            // collected and killed before the root is deleted.
            RecordingPool.RecordingServer server;
            while ((server = Pool.Take()) != null) server.Process.Kill();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// The class fixture gives every test in this class the same pool and root.
    /// </summary>
    public class RecordingProcessTests : IClassFixture<RecordingPoolFixture>
    {
        readonly RecordingPoolFixture _f;

        public RecordingProcessTests(RecordingPoolFixture f)
        {
            _f = f;
            // xUnit builds a new instance for each test, so this runs per test. It is harmless
            // when the folder already exists.
            Directory.CreateDirectory(f.Media);
        }

        /// <summary>
        /// The server is freed back to the pool at once, but its Channel is still returned and
        /// used, so later Takes may hand out the same server. The log folder is Log/Process
        /// followed by the server's ID.
        /// </summary>
        RecordingPool.IRecordingServer Take(out string log)
        {
            var server = _f.Pool.Take();
            log = Path.Combine(_f.Root, "Log", "Process" + server.ID);
            _f.Pool.Free(server);
            Assert.Contains("IPC Server Started", RecordingPoolFixture.ServerLog(log));
            return server.Channel;
        }

        [Fact]
        public void ScreenAreaRecordingWithSeparateAudioIsMergedIntoTheVideo()
        {
            var channel = Take(out var log);
            string video = Path.Combine(_f.Media, "a.mp4"), audio = Path.Combine(_f.Media, "a.wav");
            // Width 650 − 10 = 640 and height 500 − 20 = 480, the size the written file's header
            // is expected to show.
            var rect = new PrineraAVSPInvoke.LPRECT { left = 10, top = 20, right = 650, bottom = 500 };

            // Only the result tuple is checked, after stopping. Here (true, true) is expected; the
            // audio-less whole-screen test expects (true, false).
            var started = RecordingPoolFixture.Call(() => channel.StartScreenRecording(0, rect, true, -1, IntPtr.Zero, 0, video, false, audio, 0, false, false, null));
            Assert.True(RecordingPoolFixture.Call(() => channel.IsScreenReady()));
            Assert.True(RecordingPoolFixture.Call(() => channel.StopScreenRecording(true, video, audio)));

            Assert.Equal(Tuple.Create(true, true), started);
            Assert.StartsWith("PrineraAVS 640 480 ", File.ReadAllText(video));
            // After stopping with true and both paths, the separate wav is expected to be gone.
            Assert.False(File.Exists(audio));
            Assert.Contains("StopScreenRecording", RecordingPoolFixture.Log(log));
        }

        [Fact]
        public void WholeScreenAndWebcamRecordingsWriteTheirFiles()
        {
            var channel = Take(out var log);
            string screen = Path.Combine(_f.Media, "s.mp4"), cam = Path.Combine(_f.Media, "c.mp4");

            // A null rectangle with no audio path records the full screen, whose file header is
            // expected to read 1280 720.
            Assert.Equal(Tuple.Create(true, false), RecordingPoolFixture.Call(() => channel.StartScreenRecording(0, null, false, -1, IntPtr.Zero, 0, screen, false, null, 0, false, false, null)));
            Assert.True(RecordingPoolFixture.Call(() => channel.StopScreenRecording(false, null, null)));
            Assert.True(RecordingPoolFixture.Call(() => channel.StartWebcamRecording(IntPtr.Zero, 0, 1, 0, 0, cam, false, false, false, null)));
            Assert.True(RecordingPoolFixture.Call(() => channel.IsWebcamReady(0)));
            Assert.True(RecordingPoolFixture.Call(() => channel.StopWebcamRecording(0)));

            Assert.StartsWith("PrineraAVS 1280 720 ", File.ReadAllText(screen));
            Assert.StartsWith("PrineraAVS 1280 720 ", File.ReadAllText(cam));
            // the library's thumbnail and the upload check's web thumbnail, beside each video
            foreach (var stem in new[] { "s", "c" })
                Assert.True(File.Exists(Path.Combine(_f.Media, stem + ".jpg")) && File.Exists(Path.Combine(_f.Media, stem + "web.jpg")));
            // The webcam at index 0 is expected to report this symbolic name.
            Assert.Equal("PrineraAVS#camera0", RecordingPoolFixture.Call(() => channel.GetWebcamSymbolicName(0)));
            Assert.Contains("StartWebcamRecording - File = " + cam, RecordingPoolFixture.Log(log));
        }

        // Started as RecordingPool starts it, with a parent the test can end.
        static Process Start(string root, string id, int argCount, out Process parent)
        {
            // Each argument is wrapped in double quotes and joined with a quote-space-quote
            // separator. Three arguments give "id" "log" "media", with the parent ID left off.
            const string q = "\"";
            // A sleep process stands in as the parent, and its PID becomes the fourth argument so
            // the test can kill it at will.
            parent = Process.Start("sleep", "60");
            var args = new[] { id, Path.Combine(root, "Log"), Path.Combine(root, "Media"), parent.Id.ToString() };
            // string.Join's start-index and count overload takes only the first argCount
            // arguments.
            return Process.Start("Prinera.RecordingProcess.exe", q + string.Join(q + " " + q, args, 0, argCount) + q);
        }

        [Fact]
        public void ExitsWhenItsParentExits()
        {
            var root = Path.Combine(_f.Root, "exit");
            // A GUID-based ID keeps this server's pipe name apart from the pooled servers'.
            var process = Start(root, "exit" + Guid.NewGuid().ToString("N"), 4, out var parent);
            Assert.Contains("IPC Server Started", RecordingPoolFixture.ServerLog(Path.Combine(root, "Log")));

            parent.Kill();

            // Allows 15 s for the process to notice the parent's exit and end on its own.
            Assert.True(process.WaitForExit(15000));
            Assert.Contains("Parent Exit Detected", RecordingPoolFixture.Log(Path.Combine(root, "Log")));
        }

        [Fact]
        public void WrongArgumentCountStartsNoServerAndWritesNoLog()
        {
            var root = Path.Combine(_f.Root, "wrong");
            var id = "wrong" + Guid.NewGuid().ToString("N");
            // Passing three arguments leaves out the parent PID.
            var process = Start(root, id, 3, out var parent);
            try
            {
                // After 4 s the process is expected to still be running, with no Log folder and no
                // pipe named after the ID, so a 1 s connect attempt must time out.
                Thread.Sleep(4000);

                Assert.False(process.HasExited);
                Assert.False(Directory.Exists(Path.Combine(root, "Log")));
                Assert.Throws<TimeoutException>(() => new NamedPipeClientStream("PrineraRecServer_" + id).Connect(1000));
            }
            finally
            {
                // Both processes are killed here, because with this argument count the recording
                // process is not expected to exit by itself.
                process.Kill();
                parent.Kill();
            }
        }
    }
}
