/*
 * Modifier flags that can be combined; their values are passed straight to RegisterHotKey.
 */
using System;

namespace Prinera.Utilities.General
{
    [Flags]
    public enum KeyModifier
    {
        None = 0x0000,
        Alt = 0x0001,
        Ctrl = 0x0002,
        Shift = 0x0004,
        Win = 0x0008
    }
}
