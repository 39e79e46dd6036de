/*
 * Carries the server host URI from CommunicationService.Start to the hub client's token login.
 */
using System;

namespace Lorronix.Monitor.Library.Communication
{
    internal sealed class MonitorCommunicationContext
    {
        public Uri Host { get; internal set; }
    }
}
