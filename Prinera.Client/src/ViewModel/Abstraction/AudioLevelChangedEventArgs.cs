/*
 * Event data carrying one integer audio level, set at construction and writable afterwards.
 */
using System;

namespace Prinera.Client.ViewModel.Abstraction
{
    public class AudioLevelChangedEventArgs : EventArgs
    {
        public AudioLevelChangedEventArgs(int audioLevel)
        {
            AudioLevel = audioLevel;
        }

        public int AudioLevel { get; set; }
    }
}
