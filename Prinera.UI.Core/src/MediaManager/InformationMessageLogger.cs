using System;
using System.IO;
using System.Text;
using Prinera.Contracts;
using Prinera.Utilities.General;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// This Static class provides methods for saving error messages and other information to a log file.
    /// </summary>
    public static class InformationMessageLogger
    {
        #region Debug Log file settings

        private static string _fileName = string.Empty;

        /// <summary>
        /// Gets or sets the name of the file log.
        /// </summary>
        /// <value>The name of the full log.</value>
        public static string LogFileNameKey
        {
            get { return InformationMessageLogger._fileName; }
            set { InformationMessageLogger._fileName = value; }
        }
        #endregion

        #region Logging methods
        /// <summary>
        /// Static constructor for logging
        /// </summary>
        static InformationMessageLogger()
        {
            // All constants are read once when the class is first used. A failure here, outside
            // the try, makes the type unusable for the rest of the process.
            _astrixLine = ClientFacade.GetConstantValue(InternalConstantsKey.LogFileAstrixLineFormat);
            _beginLog = ClientFacade.GetConstantValue(InternalConstantsKey.LogFileBeginLineFormat);
            _endLog = ClientFacade.GetConstantValue(InternalConstantsKey.LogFileEndLineFormat);
            _loggingDirectory = ClientFacade.GetConstantValue(InternalConstantsKey.LocalLoggingDirectory);
            _logFilenameFormat = ClientFacade.GetConstantValue(InternalConstantsKey.LocalLogFileFormat);

            try
            {
                // If the working directory cannot be combined or created, logging is switched off
                // for the whole process, since the flag is readonly.
                _loggingDir = Path.Combine(AppSettings.Instance.UserWorkingDirectory, _loggingDirectory);

                if (!Directory.Exists(_loggingDir))
                {
                    Directory.CreateDirectory(_loggingDir);
                }

                _enableLogging = true;
            }
            catch
            {
                _enableLogging = false;
            }
        }

        /// <summary>
        /// Passes a <see cref="System.Text.StringBuilder"/> to write to the Log file
        /// </summary>
        /// <param name="sbLog">StringBuilder with log details</param>
        public static void Log(StringBuilder sbLog)
        {
            if (!InformationMessageLogger._enableLogging) return;

            if ((sbLog != null) && (sbLog.Length > 0))
            {
                // Empty or null builders are skipped, so no blank line is written for them.
                Log(sbLog.ToString());
            }
        }

        /// <summary>
        /// Passes a <see cref="LogSession"/> to write to the Log file
        /// </summary>
        /// <param name="logSession">ENUM to indicate session Begin/End of a Log</param>
        public static void Log(LogSession logSession)
        {
            if (!InformationMessageLogger._enableLogging) return;

            if (LogSession.Begin == logSession)
            {
                WriteHeaderFooterLog(InformationMessageLogger._beginLog);
            }
            else if (LogSession.End == logSession)
            {
                WriteHeaderFooterLog(InformationMessageLogger._endLog); 
            }
        }

        /// <summary>
        /// Passes a <see cref="T:System.String"/> to write to the Debug Log file
        /// </summary>
        /// <param name="text">String text to be added.</param>
        public static void Log(string text)
        {
            // This overload checks _enableLogging, so nothing is written when logging is off.
            if (!InformationMessageLogger._enableLogging) return;

            WriteLine(text);
        }

        /// <summary>
        /// Passes a <see cref="T:System.Exception"/> to write to the Log file
        /// </summary>
        /// <param name="ex">Exception data to be added.</param>
        public static void Log(Exception ex)
        {
            Log(ex, true);
        }

        /// <summary>
        /// Passes a <see cref="T:System.Exception"/> to write to the Log file
        /// and determine if it should write the Innermost exception or the Exception itself.
        /// </summary>
        /// <param name="ex">Exception data to be added.</param>
        /// <param name="innerMost">Default value is True and this will write InnerMost Exception
        /// if false will write the Exception</param>
        public static void Log(Exception ex, bool innerMost)
        {
            if (null != ex)
            {
                // By default the innermost exception's message is written, so outer wrapping text
                // is lost; a null exception writes nothing.
                Log(innerMost ? ExceptionHandler.GetInnerMostException(ex).Message : ex.Message);
            }
        }
        #endregion

        #region private methods
        private static void CheckLogFile()
        {
            // The name is rebuilt on every write, so a run that passes midnight starts a new daily
            // file. The format must hold a {0} placeholder for the date, for example "log_{0}.txt"
            // becomes "log_2000-01-31.txt".
            _fileName = Path.Combine(_loggingDir, string.Format(_logFilenameFormat, DateTime.Now.ToString("yyyy-MM-dd")));

            if (!File.Exists(_fileName))
            {
                // The stream is closed at once; only the file needs to exist before appending.
                File.Create(_fileName, 1024, FileOptions.Asynchronous).Close();
            }
        }

        private static void WriteLine()
        {
            WriteLine(string.Empty);
        }

        private static void WriteLine(string contents)
        {
            try
            {
                CheckLogFile();

                if (_enableLogging && !string.IsNullOrEmpty(_fileName))
                {
                    File.AppendAllText(_fileName, contents + Environment.NewLine);
                }
            }
            catch
            {
                // Any I/O failure, including a failure to create the file, is reported as one
                // ClientException, and the original exception is dropped.
                throw new ClientException(ClientException.GetExceptionMessage(ClientExceptionMessageKey.LogFileOpenFailed));
            }
        }

        private static void WriteHeaderFooterLog(string headerFooter)
        {
            // This gives a framed block: asterisk line, header or footer text, asterisk line, then
            // a blank line.
            WriteLine(_astrixLine);
            WriteLine(headerFooter);
            WriteLine(_astrixLine);
            WriteLine();
        }
        #endregion

        #region private declarations

        private static readonly bool _enableLogging;
        private static readonly string _loggingDir = string.Empty;
        private static readonly string _astrixLine;
        private static readonly string _beginLog;
        private static readonly string _endLog;
        private static readonly string _loggingDirectory;
        private static readonly string _logFilenameFormat;

        #endregion
    }
}
