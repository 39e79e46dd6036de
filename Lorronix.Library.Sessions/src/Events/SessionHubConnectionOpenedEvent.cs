/*
 * Prism event for an opened session hub connection, carrying a single string.
 */
using Prism.Events;

namespace Lorronix.Library.Sessions.Events;

public class SessionHubConnectionOpenedEvent : PubSubEvent<string> { }
