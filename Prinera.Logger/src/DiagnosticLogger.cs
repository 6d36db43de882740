/*
 * Builds a product trace string from two dated log files, the AVS output and the client log, kept
 * in the Log folder under the working directory. GetProductLog calls LogInfo for each source.
 * LogInfo builds the file path and puts a banner header before the last 40 lines that GetLogInfo
 * reads. GetAllowedSizeLog then cuts the combined text to 16K bytes. A missing file adds only its
 * header.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Prinera.Contracts;

namespace Prinera.Logger
{
    /// <summary>
    /// Provide software and hardware trace information
    /// </summary>
    public class DiagnosticLogger : IDiagnosticLogger
    {
        #region Constants

        /// <summary>
        /// Byte limit for the combined result: 16 * 1024 = 16384.
        /// </summary>
        private const int MaxLogFileSizeBytes = 16 * 1024; // 16K
        private const string PrineraClientFileName = "PrineraClientLog";
        private const string AVSoutput = "AVSoutput";

        private const string PrineraClientHeader =
            "================= PRINERA CLIENT RECORDING LOG ==================";

        private const string AVSHeader =
            "================= AVS RECORDING LOG ==================";

        /// <summary>
        /// Number of trailing lines kept from each file.
        /// </summary>
        private const int LinesToRead = 40;

        #endregion

        #region Public Methods

        /// <summary>
        /// Get software and hardware trace information
        /// </summary>
        /// <returns></returns>
        public string GetProductLog()
        {
            string logAvsInfo = LogInfo(AVSoutput, AVSHeader);
            string logClientInfo = LogInfo(PrineraClientFileName, PrineraClientHeader);
            // The AVS section comes first, so when the text is cut, the client section loses its
            // tail first.
            string productlog = logAvsInfo + logClientInfo;
            return GetAllowedSizeLog(productlog);
        }

        /// <summary>
        /// Get the first 16K of the combined log files
        /// </summary>
        /// <param name="productlog"></param>
        /// <returns></returns>
        private string GetAllowedSizeLog(string productlog)
        {
            // ASCII gives one byte per character, so the byte limit equals a character limit;
            // non-ASCII characters become '?'.
            byte[] byteLogBuffer = Encoding.ASCII.GetBytes(productlog);
            MemoryStream memoryStream = new MemoryStream(byteLogBuffer);
            // Copies at most min(length, 16384) bytes; a 20000-byte log yields 16384.
            int totalReadingInBytes = memoryStream.Read(byteLogBuffer, 0,
                byteLogBuffer.Length > MaxLogFileSizeBytes ? MaxLogFileSizeBytes : byteLogBuffer.Length);
            // Rewinds because Read moved the position to the end of the copied bytes.
            memoryStream.Seek(0, SeekOrigin.Begin);
            byte[] allowedByteBuffer = new byte[totalReadingInBytes];
            for (int index = 0; index < totalReadingInBytes; index++)
            {
                allowedByteBuffer[index] = Convert.ToByte(memoryStream.ReadByte());
            }

            return Encoding.ASCII.GetString(allowedByteBuffer);
        }

        /// <summary>
        /// Get trace information for a given file type
        /// </summary>
        /// <param name="fileType"></param>
        /// <param name="logFileHeader"></param>
        /// <returns></returns>
        private string LogInfo(string fileType, string logFileHeader)
        {
            string dashAppend = "-";
            // Month and day are not zero-padded, so March 5 gives "-3-5", matching FileLogger's
            // name format.
            string dateAppend = DateTime.Now.Year + dashAppend + DateTime.Now.Month + dashAppend + DateTime.Now.Day;
            string logFileName = fileType + "_" + dateAppend + ".txt";
            string logFileStorePath = Path.Combine(AppSettings.Instance.UserWorkingDirectory, "Log", logFileName);
            return logFileHeader + GetLogInfo(logFileStorePath);
        }

        /// <summary>
        /// Get trace information of file from file stream
        /// </summary>
        /// <param name="logFileName"></param>
        /// <returns></returns>
        private string GetLogInfo(string logFileName)
        {
            if (File.Exists(logFileName))
            {
                // Reverse, Take, Reverse keeps the last 40 lines in their original order; a
                // 10-line file keeps all 10.
                var logInfo = File.ReadAllLines(logFileName).Reverse().Take(LinesToRead).Reverse();
                // Lines are joined with no separator, so the line breaks are lost.
                return string.Join(string.Empty, logInfo.ToArray());
            }

            return string.Empty;
        }

        #endregion
    }
}
