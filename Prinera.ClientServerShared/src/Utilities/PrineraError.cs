/*
 * Lists error codes with explicit negative values; gaps such as -3 to -48 and -57 to -59 hold no
 * members.
 */
using System.ServiceModel;

namespace Prinera.ClientServerShared.Utilities
{
    public enum PrineraError
    {
        GeneralError = -1,
        RequestCancelled = -2,

        GeneralEcnryptionError = -49,
        InvalidSignature = -50,
        InvalidPublicKey = -51,
        InvalidArgument = -52,
        Unauthorized = -53,
        FileSizeOrMD5Mismatch = -54,
        MediaLimitReached = -55,
        AccessDenied = -56,
        UploadFailed = -60,
        RequestReplay = -70
    }
}
