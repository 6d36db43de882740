/*
 * Sends a session's metadata update or server-side deletion, each returning an int result.
 */
using Prinera.Contracts.Metadata;

namespace Prinera.Contracts.Interfaces
{
    public interface IUpdateMetadata
    {
        int Update(RecordingSessionMetadata metadata);
        int ServerDelete(RecordingSessionMetadata metadata);
    }
}
