/*
 * Prism event whose server status payload is a string, not the ServerStatus enum.
 */
using Prism.Events;

namespace Lorronix.Library.Sessions.Events;

public class SessionServerStatusChangedEvent : PubSubEvent<string> { }
