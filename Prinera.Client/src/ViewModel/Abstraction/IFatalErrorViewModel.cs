/*
 * Contract for the fatal-error view model: close and validation-failure events, error details
 * text, a crash-dump flag and the exception.
 */
using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IFatalErrorViewModel
    {
        event EventHandler<EventArgs> OnCloseRequested;
        event EventHandler<EventArgs> OnValidationFailed;
        string ErrorDetails { get; set; }
        bool CrashDump { get; set; }
        Exception Exception { get; set; }
    }
}
