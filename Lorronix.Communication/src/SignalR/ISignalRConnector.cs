/*
 * Exposes two settable callbacks: a Dispatcher that takes an Action, and a Handler for
 * MessageDefinition values.
 */
using System;
using Lorronix.Communication.Messages;

namespace Lorronix.Communication.SignalR;

public interface ISignalRConnector
{
    Action<Action> Dispatcher { get; set; }
    Action<MessageDefinition> Handler { get; set; }
}
