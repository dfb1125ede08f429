/*
 * Event data holding a state string and its timestamp; VpnClient matches the string
 * case-insensitively.
 */
using System;

namespace Hydra.Sdk.Vpn.Server
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(DateTime timestamp, string state)
        {
            Timestamp = timestamp;
            State = state;
        }

        public DateTime Timestamp { get; set; }

        public string State { get; set; }
    }
}
