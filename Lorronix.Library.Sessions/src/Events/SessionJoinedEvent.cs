/*
 * Prism event with no payload, used as the session-joined notification.
 */
using Prism.Events;

namespace Lorronix.Library.Sessions.Events;

public class SessionJoinedEvent : PubSubEvent { }
