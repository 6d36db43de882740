/*
 * Lets SoftwareUpdateAboutToStart handlers cancel launching the updater process.
 */
using System;

namespace Prinera.Updater.Shared.Updater
{
    public class SoftwareUpdateAboutToStartEventArgs : EventArgs
    {
        public bool SkipSoftwareUpdate { get; set; }
    }
}
