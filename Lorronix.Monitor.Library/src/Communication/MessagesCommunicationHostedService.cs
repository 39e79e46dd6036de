/*
 * Routes messages that the SignalR connector receives to every registered message handler whose
 * CanHandle accepts the message type. StartAsync installs the dispatcher and the handler callback
 * on the connector; StopAsync does nothing, so both stay in place. A message type no handler
 * accepts makes the callback throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Lorronix.Applications.Application;
using Lorronix.Communication.Messages;
using Lorronix.Communication.SignalR;

namespace Lorronix.Monitor.Library.Communication
{
    internal sealed partial class MessagesCommunicationHostedService : IHostedService
    {
        private readonly IApplicationDispatcherService _applicationDispatcherService;
        private readonly SignalRConnector _connector;
        /// <summary>
        /// All registered handlers; several may accept the same type, and each of them gets the
        /// message.
        /// </summary>
        private readonly IEnumerable<IMessageHandler> _messageHandlers;
        private readonly ILogger<MessagesCommunicationHostedService> _logger;

        public MessagesCommunicationHostedService(IApplicationDispatcherService applicationDispatcherService, SignalRConnector connector, IEnumerable<IMessageHandler> messageHandlers,
            ILogger<MessagesCommunicationHostedService> logger)
        {
            _applicationDispatcherService = applicationDispatcherService;
            _connector = connector;
            _messageHandlers = messageHandlers;
            _logger = logger;
        }

        /// <summary>
        /// Hooks the handlers to the connector, so received messages reach them on the dispatcher.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            _connector.Dispatcher = _applicationDispatcherService.Dispatch;
            _connector.Handler = OnDataProcessed;
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handlers run in registration order. ToArray filters once, so the emptiness check after
        /// the loop sees the same set. Example: a type that two handlers accept is handled twice,
        /// and a type that none accept throws.
        /// </summary>
        private void OnDataProcessed(MessageDefinition messageDefinition)
        {
            _logger.LogDebug("Received data: [Type = {Type}] [Data = {Data}]", messageDefinition.Type, messageDefinition.Data);

            var messageHandlers = _messageHandlers.Where(messageHandler => messageHandler.CanHandle(messageDefinition.Type)).ToArray();
            foreach (var messageHandler in messageHandlers)
            {
                messageHandler.Handle(messageDefinition);
            }

            if (!messageHandlers.Any())
            {
                throw new NotSupportedException($"Message handler not implemented: {messageDefinition.Type}");
            }
        }
    }
}
