using System;
using Prinera.ClientServerShared;
using Prinera.ClientServerShared.ClientDiagnosticService;
using Prinera.Logger;
using Prinera.Utilities.PInvoke;

namespace Prinera.Utilities.WebService
{
    /// <summary>
    /// Fills the diagnostic service's reports with the log or the exception and this machine's details.
    /// </summary>
    public static class DiagnosticServiceHelper
    {
        /// <summary>
        /// The log is read once, when the report is built; logger must not be null.
        /// </summary>
        public static LogReportData GetLogReportData(IDiagnosticLogger logger)
        {
            return new LogReportData
            {
                Log = logger.GetProductLog(),
                OperatingSystem = OSVersionInfo.Name,
                OSServicePack = Environment.OSVersion.ServicePack,
                DotNetVersion = Environment.Version.ToString(),
                ClientVersion = ProductAssemblyInfo.MainVersion
            };
        }

        /// <summary>
        /// ExceptionStack uses ToString, so it holds the type, message, inner exceptions and stack,
        /// not the stack alone.
        /// </summary>
        public static CrashReportData GetCrashReportData(Exception exception)
        {
            return new CrashReportData
            {
                ErrorMessage = exception.Message,
                ExceptionStack = exception.ToString(),
                OperatingSystem = OSVersionInfo.Name,
                OSServicePack = Environment.OSVersion.ServicePack,
                DotNetVersion = Environment.Version.ToString(),
                ClientVersion = ProductAssemblyInfo.MainVersion
            };
        }
    }
}
