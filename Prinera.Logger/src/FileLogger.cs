using System;
using System.CodeDom.Compiler;
using System.IO;
using Prinera.Contracts.Interfaces;

namespace Prinera.Logger
{
    /// <summary>
    /// Perform file related operations
    /// </summary>
    public class FileLogger : ILogger
    {
        #region Private Data Members

        /// <summary>
        /// A daily file over 50 MB is deleted and started again when the logger is set up.
        /// </summary>
        private const int MaxLogFileSizeBytes = 50 * 1024 * 1024;

        private const string FileNameFormat = "PrineraClientLog_{0}-{1}-{2}";

        private string _logFileName;

        private const string LogFolderName = "Log";

        private IndentedTextWriter _logWriter;

        private Action<string> _trace;

        private bool _verbose;

        #endregion

        #region Public Members

        public bool UseTimestamps { get; set; }

        public bool IsUninitialized { get; private set; }

        public string LogFolderPath { get; set; }

        /// <summary>
        /// Initialized all the data need for the file logger
        /// </summary>
        /// <param name="userWorkingDirectory">where to store the logs</param>
        public void Initialize(string userWorkingDirectory)
        {
            // Because _verbose is always true, Trace always writes through Log.
            _verbose = true;
            if (_verbose)
            {
                _trace = Log;
            }
            else
            {
                _trace = delegate { /* do not log */ };
            }
            UseTimestamps = true;
            IsUninitialized = false;
            CheckLogFolder(userWorkingDirectory);
            // This builds the same unpadded year-month-day name that DiagnosticLogger reads back.
            _logFileName = string.Format(FileNameFormat, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) + ".txt";
            // When the file is deleted, CheckFileSize creates the writer itself and returns false,
            // so the writer is made only once.
            if (CheckFileSize())
            {
                CreateLogFileWriter();
            }
        }

        public void UnInitialize()
        {
            try
            {
                // The flag is set before Close, so later writes stop even if Close throws.
                IsUninitialized = true;
                _logWriter.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Write the log header in the given txt file
        /// </summary>
        /// <param name="headerMessage"></param>
        public void WriteLogFileHeader(string headerMessage)
        {
            LogALine(
                "======== LOG START - DATE " + DateTime.Now + " =============",
                0,
                true);
        }


        /// <summary>
        /// The footerMessage argument is not used, and only a dated end marker is written.
        /// </summary>
        public void WriteLogFileFooter(string footerMessage)
        {
            LogALine(
                "======== LOG END - DATE " + DateTime.Now + " =============",
                0,
                true);
        }

        public void Log(string message)
        {
            LogALine(message, 0, UseTimestamps);
        }

        public void Trace(string message)
        {
            _trace(message);
        }

        public void LogError(string errorMessage, Exception exception)
        {
            if (string.IsNullOrEmpty(errorMessage))
                errorMessage = string.Empty;
            LogALine("ERROR: " + errorMessage, 0, UseTimestamps);
            if (exception != null)
            {
                // Exception details are indented by six spaces and have no timestamp, so they sit
                // under the ERROR line.
                LogALine("ERROR: Exception Message: " + exception.Message, 6, false);
                LogALine("ERROR: Exception Stack: " + exception.StackTrace, 6, false);
            }
        }

        #endregion


        #region Private Helpers

        /// <summary>
        /// A generic function that log line in the given path/file
        /// </summary>
        /// <param name="line"></param>
        /// <param name="indentCount"></param>
        /// <param name="useTimeStamps"></param>
        private void LogALine(string line, int indentCount, bool useTimeStamps)
        {
            // Writes after UnInitialize are dropped quietly instead of hitting a closed writer.
            if (IsUninitialized)
                return;

            // set the Indent
            _logWriter.Indent = indentCount;

            // format the line
            string formattedLine = useTimeStamps ? (DateTime.Now + ": " + line) : line;

            // send the message to the TextWriter
            TextWriter.Synchronized(_logWriter).WriteLine(formattedLine);
        }

        /// <summary>
        /// Check whether the folder is present in user working directory
        /// </summary>
        /// <param name="userWorkingDirectory"></param>
        private void CheckLogFolder(string userWorkingDirectory)
        {
            // A null or empty directory keeps any LogFolderPath set earlier through the property.
            if (!string.IsNullOrEmpty(userWorkingDirectory))
            {
                LogFolderPath = Path.Combine(userWorkingDirectory, LogFolderName);
            }
            if (string.IsNullOrEmpty(LogFolderPath) || Directory.Exists(LogFolderPath))
            {
                return;
            }

            Directory.CreateDirectory(LogFolderPath);
        }

        /// <summary>
        /// Create a logger object 
        /// </summary>
        private void CreateLogFileWriter()
        {
            // The file is opened for append with AutoFlush, so each line reaches disk right away.
            StreamWriter log = new StreamWriter(Path.Combine(LogFolderPath, _logFileName), true) { AutoFlush = true };
            // Each indent level adds one space.
            _logWriter = new IndentedTextWriter(log, " ");
        }


        /// <summary>
        /// Check whether the file size is greater than the given size
        /// </summary>
        /// <returns></returns>
        private bool CheckFileSize()
        {
            var logFileInfo = new FileInfo(Path.Combine(LogFolderPath, _logFileName));
            if (!logFileInfo.Exists)
            {
                return true;
            }
            if (logFileInfo.Length <= MaxLogFileSizeBytes)
            {
                return true;
            }
            
            // The writer is closed before the delete, so an open handle from an earlier Initialize
            // cannot block it.
            if (_logWriter != null)
            {
                _logWriter.Close();
            }
            logFileInfo.Delete();
            
            // now go ahead and create the file since we were not able to because we 
            // needed to check the size
            CreateLogFileWriter();
            return false;
        }

        #endregion
    }
}
