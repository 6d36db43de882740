/*
 * A hidden top-level window that runs the recording process for a parent process. Its constructor
 * adds global exception logging and reads the server ID, log folder, media folder and parent
 * process ID from the command line. It closes itself when the parent exits, initializes the logger
 * and the native library, and enumerates devices. The server object is started on Load with the
 * preview control's window handle and stopped on FormClosing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Prinera.RecordingProcess
{
	public class ServerForm : Form
	{
		private IContainer components;

		private preview preview;

		public ServerForm()
		{
			InitializeComponent();
            // Opacity 0 and no taskbar entry keep the window invisible until the Shown handler
            // hides it.
            base.Opacity = 0.0;
			base.ShowInTaskbar = false;

            AppContext.Logger = new ProcessLogger();
            AppContext.MainWindow = this;

            AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e)
			{
				AppContext.Logger.Log("Error:: CurrentDomain.UnhandledException");
				HandleUnhandledException(e.ExceptionObject as Exception);
			};
			System.Windows.Forms.Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e)
			{
				AppContext.Logger.Log("Error:: Application.ThreadException");
				HandleUnhandledException(e.Exception);
			};
			string[] commandLineArgs = Environment.GetCommandLineArgs();
			// Exactly four arguments are expected after the executable path; otherwise only the
			// title changes, and no server is created or started.
			if (commandLineArgs.Length != 5)
			{
				base.Text = "Invalid Operation";
				return;
			}
			string id = commandLineArgs[1];
			string logDir = commandLineArgs[2];
			string mediaDir = commandLineArgs[3];
			string text = commandLineArgs[4];
			string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			base.Text = id;
			// The fourth argument is the parent process ID. SynchronizingObject raises Exited on
			// this form's thread, so Close runs on the UI thread.
			Process processById = Process.GetProcessById(Convert.ToInt32(text));
			processById.EnableRaisingEvents = true;
			processById.SynchronizingObject = this;
			processById.Exited += delegate(object sender, EventArgs eventArgs)
			{
			AppContext.Logger.Log("Parent Exit Detected");
			Close();
			};
			Directory.CreateDirectory(logDir);
            AppContext.Logger.Initialize(logDir);
            AppContext.Logger.WriteLogFileHeader("Recording Process - Created");
            AppContext.Logger.Log("Server ID = " + id);
			AppContext.Logger.Log("Assembly Dir = " + directoryName);
			RecordingDeviceManager.Init(logDir, mediaDir, Path.Combine(directoryName, "qt-faststart.exe"));
			RecordingDeviceManager.EnumerateVideoDevices();
			RecordingDeviceManager.EnumerateAudioDevices();
            AppContext.Logger.Log("Enumerated devices");
            // The server is created here but started only in Load, after the form has been
            // created.
            Server server = new Server();
			Shown += delegate
			{
				Hide();
			};
			Load += delegate
			{
                AppContext.Logger.Log("Server ID: " + id);
                AppContext.Logger.Log("Starting Server");
				server.StartServer(id, preview.Handle);
				AppContext.Logger.Log("IPC Server Started");
			};
			FormClosing += delegate
			{
                AppContext.Logger.Log("Stopping Server");
				server.StopServer();
                AppContext.Logger.Log("Server Stopped");
            };
		}

		private void HandleUnhandledException(Exception exception)
		{
			AppContext.Logger.LogError(exception.Message, exception);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			preview = new preview();
			base.SuspendLayout();
			// preview
			this.preview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.preview.Location = new System.Drawing.Point(0, 0);
			this.preview.Name = "preview";
			this.preview.Size = new System.Drawing.Size(274, 172);
			this.preview.TabIndex = 0;
			// ServerForm
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(274, 172);
			base.ControlBox = false;
			base.Controls.Add(this.preview);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.MinimizeBox = false;
			base.Name = "ServerForm";
			base.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			base.Text = "ServerForm";
			base.TopMost = true;
			base.ResumeLayout(false);
		}
	}
}
