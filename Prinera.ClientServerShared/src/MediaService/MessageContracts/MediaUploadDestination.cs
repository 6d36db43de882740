using System;

namespace Prinera.ClientServerShared.MediaService.MessageContracts
{
    /// <summary>
    /// Values are powers of two, so one upload can target several destinations, e.g. Prinera |
    /// YouTube = 0x5.
    /// </summary>
    [Flags]
    public enum MediaUploadDestination
    {
        Prinera = 0x1,
        Ixnelix = 0x2,
        YouTube = 0x4,
        Vimeo = 0x8
    }
}
