/*
 * Carries a connection status change to event subscribers: whether the connection is up and
 * whether it was refused.
 */
using System;

namespace Lorronix.Monitor.Library.Communication.Events
{
    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public bool Connected { get; }

        public bool ConnectionRefused { get; }

        public ConnectionStatusChangedEventArgs(bool connected, bool connectionRefused)
        {
            Connected = connected;
            ConnectionRefused = connectionRefused;
        }
    }
}
