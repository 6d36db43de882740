/*
 * Declares enums describing media file kinds, expiry, format flavors and capture modes for the
 * media service. Each starts at zero, so MP4, Never and None are the values an unset field of
 * these types holds.
 */
using System;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.MediaService
{
    [Flags]
    public enum MediaFileType
    {
        MP4 = 0,
        AAC = 1,
    }

    public enum MediaExpirationType
    {
        Never = 0,      //By Default Never
        TwoWeeks = 1
    }
    
    [Flags]
    public enum MediaTypeFlavor
    {
        MP4 = 0,
        MPG = 1,
        AVI = 2,
        MOV = 3,
        MP3 = 4,
        WAV = 5,
        JPG = 6,
        PNG = 7,
        ZIP = 8,
        /// <summary>
        /// These lowercase names are emitted exactly as written by ToString and by name-based
        /// serialization.
        /// </summary>
        thumbnail = 9,
        scrubbergram = 10
    }

    [Flags]
    public enum MediaServiceMediaType
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Audio = 1,
        [EnumMember]
        WebCamWithAudio = 2,
        [EnumMember]
        Screen = 3,
        [EnumMember]
        ScreenAndWebCamWithAudio = 4,
        [EnumMember]
        Whiteboard = 5,
        [EnumMember]
        Image = 6,
        [EnumMember]
        Presentation = 7,
        [EnumMember]
        PresentationWithCam = 8,
    }
}
