/*
 * Appends lines to one text log file per day under a chosen folder. Initialize must run first: it
 * sets the folder, builds the file name, starts a fresh file if the existing one is over the size
 * limit, and opens an append-mode writer. Log, Trace, LogError and the header and footer methods
 * all end in LogALine, which does nothing after UnInitialize.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;

namespace Prinera.RecordingProcess
{
	public class ProcessLogger
	{
		/// <summary>
		/// 52428800 bytes is 50 × 1024 × 1024, or 50 MiB; CheckFileSize compares against the same
		/// literal.
		/// </summary>
		private const int MaxLogFileSizeBytes = 52428800;

		private const string FileNameFormat = "PrineraClientLog_{0}-{1}-{2}";

		private const string LogFolderName = "Log";

		private string _logFileName;

		private IndentedTextWriter _logWriter;

		private Action<string> _trace;

		private bool _verbose;

		public bool UseTimestamps
		{
			get;
			set;
		}

		public bool IsUninitialized
		{
			get;
			private set;
		}

        public string LogFolderPath { get; set; }
       
        public void Initialize(string logDir)
		{
			_verbose = true;
			if (_verbose)
			{
				_trace = Log;
			}
			else
			{
				_trace = delegate(string i)
				{
				};
			}
			UseTimestamps = true;
			CheckLogFolder(logDir);
			// Month and day are not zero-padded, so month 3 and day 7 give a name ending
			// "-3-7.txt", and every run on the same day shares that file.
			_logFileName = string.Format("PrineraClientLog_{0}-{1}-{2}.txt", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
			// CheckFileSize returns false when it has already opened a new writer after deleting
			// an oversized file, so a second writer is not created here.
			if (CheckFileSize())
			{
				CreateLogFileWriter();
			}
		}

		public void UnInitialize()
		{
			try
			{
				IsUninitialized = true;
				_logWriter.Close();
			}
			catch (Exception)
			{
			}
		}

		public void WriteLogFileHeader(string headerMessage)
		{
			LogALine(string.Concat("======== LOG START - DATE ", DateTime.Now, " ============="), 0, true);
		}

		public void WriteLogFileFooter(string footerMessage)
		{
			LogALine(string.Concat("======== LOG END - DATE ", DateTime.Now, " ============="), 0, true);
		}

		public void Log(string message)
		{
			LogALine(message, 0, UseTimestamps);
		}

		/// <summary>
		/// _trace is set only by Initialize, so calling this before Initialize throws.
		/// </summary>
		public void Trace(string message)
		{
			_trace(message);
		}

		public void LogError(string errorMessage, Exception exception)
		{
			if (string.IsNullOrEmpty(errorMessage))
			{
				errorMessage = string.Empty;
			}
			LogALine("ERROR: " + errorMessage, 0, UseTimestamps);
			if (exception != null)
			{
				// Exception details have no timestamp and are indented six spaces, because the
				// writer's indent string is one space.
				LogALine("ERROR: Exception Message: " + exception.Message, 6, false);
				LogALine("ERROR: Exception Stack: " + exception.StackTrace, 6, false);
			}
		}

		private void LogALine(string line, int indentCount, bool useTimeStamps)
		{
			if (IsUninitialized)
			{
				return;
			}
			_logWriter.Indent = indentCount;
			string value = (useTimeStamps ? string.Concat(DateTime.Now, ": ", line) : line);
			TextWriter.Synchronized(_logWriter).WriteLine(value);
		}

		private void CheckLogFolder(string logDir)
		{
			if (!string.IsNullOrEmpty(logDir))
			{
				LogFolderPath = logDir;
			}
			if (!string.IsNullOrEmpty(LogFolderPath) && !Directory.Exists(LogFolderPath))
			{
				Directory.CreateDirectory(LogFolderPath);
			}
		}

		private void CreateLogFileWriter()
		{
			StreamWriter streamWriter = new StreamWriter(Path.Combine(LogFolderPath, _logFileName), true)
			{
				AutoFlush = true
			};
			_logWriter = new IndentedTextWriter(streamWriter, " ");
		}

		private bool CheckFileSize()
		{
			FileInfo fileInfo = new FileInfo(Path.Combine(LogFolderPath, _logFileName));
			if (!fileInfo.Exists)
			{
				return true;
			}
			// Only a file strictly larger than the limit is replaced, and its old content is
			// deleted rather than kept.
			if (fileInfo.Length > 52428800)
			{
				if (_logWriter != null)
				{
					_logWriter.Close();
				}
				fileInfo.Delete();
				CreateLogFileWriter();
				return false;
			}
			return true;
		}
	}
}
