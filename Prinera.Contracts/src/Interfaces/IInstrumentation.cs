/*
 * Contract that InstrumentationLogger implements: load and save a data file, upload it behind a
 * waitable handle, start sessions and log usage.
 */
using System.Threading;
using Prinera.Contracts.Instrumentation;

namespace Prinera.Contracts.Interfaces
{
    public interface IInstrumentation
    {
        void LoadFile(string file);
        void Save(string file);
        WaitHandle Upload();
        void StartNewSession();
        void LogVideoUsage(VideoUsage usage);
        void LogEditUsage(EditUsage usage);
        void LogUploadUsage(UploadUsage usage);
    }
}
