namespace Prinera.Logger
{
    /// <summary>
    /// Provide traces for AVS and Client
    /// </summary>
    public interface IDiagnosticLogger
    {
        /// <summary>
        /// Returns the recent AVS and client log lines joined into one string, cut to at most 16
        /// KB.
        /// </summary>
        string GetProductLog();
    }
}
