/*
 * Wraps NetworkChange. The static constructor subscribes once to availability changes and forwards
 * each one to the AvailabilityChanged handlers, with a null sender and empty arguments.
 * IsAvailable asks NetworkInterface again on every read.
 */
using System;
using System.Net.NetworkInformation;

namespace Prinera.Utilities.Networking
{
    /// <summary>
    /// Whether a network is available, and an event when that changes.
    /// </summary>
    public static class ConnectionStatus
    {
        private static EventHandler<ConnectionStatusChangedEventArgs> _availabilityChanged;

        static ConnectionStatus()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
            {
                // Copying the delegate first means an unsubscribe between the check and the call
                // cannot leave a null to invoke.
                var handler = _availabilityChanged;
                if (handler != null)
                {
                    handler(null, new ConnectionStatusChangedEventArgs());
                }
            };
        }

        public static bool IsAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        public static event EventHandler<ConnectionStatusChangedEventArgs> AvailabilityChanged
        {
            add { _availabilityChanged += value; }
            remove { _availabilityChanged -= value; }
        }
    }

    public class ConnectionStatusChangedEventArgs : EventArgs
    {
    }
}
