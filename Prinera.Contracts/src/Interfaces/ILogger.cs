/*
 * Logging contract with an initialize and uninitialize lifecycle tied to a working directory, plus
 * a file header and footer and plain, trace and error messages. Localizable(false) marks the
 * message text as not meant for translation.
 */
using System;
using System.ComponentModel;

namespace Prinera.Contracts.Interfaces
{
    public interface ILogger
    {
        bool UseTimestamps { get; set; }
        bool IsUninitialized { get; }
        string LogFolderPath { get; set; }
        void Initialize(String userWorkingDirectory);
        void UnInitialize();

        void WriteLogFileHeader([Localizable(false)] string headerMessage);
        void WriteLogFileFooter([Localizable(false)] string footerMessage);

        void Log([Localizable(false)] string message);
        void Trace([Localizable(false)] string message);
        void LogError([Localizable(false)] string errorMessage, Exception exception);
    }
}
