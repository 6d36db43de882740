/*
 * Access level requested for stored media, from none to read-write.
 */
namespace Prinera.RemoteStorage
{
    public enum RemoteStoragePermission
    {
        NoAccess,
        ReadOnly,
        ReadAndWrite
    }
}
