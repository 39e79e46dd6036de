/*
 * Prism event with no payload, signalling that the session hub connection closed.
 */
using Prism.Events;

namespace Lorronix.Library.Sessions.Events;

public class SessionHubConnectionClosedEvent : PubSubEvent { }
