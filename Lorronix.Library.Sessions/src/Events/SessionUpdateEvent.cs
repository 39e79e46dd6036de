/*
 * Prism event whose payload for a session update is a single string.
 */
using Prism.Events;

namespace Lorronix.Library.Sessions.Events;

public class SessionUpdateEvent : PubSubEvent<string> { }
