/*
 * Prism event with no payload, used as the session-left notification.
 */
using Prism.Events;

namespace Lorronix.Library.Sessions.Events;

public class SessionLeftEvent : PubSubEvent { }
