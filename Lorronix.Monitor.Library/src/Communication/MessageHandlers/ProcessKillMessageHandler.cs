/*
 * Handles the KillProcess command: it reads a JSON ProcessData from the message, refuses the
 * monitor and the networking server, and kills any other named process. Around the kill it sends
 * two StatusChanged messages grouped under the process name, Closing before and Closed after, so
 * listeners can follow the state.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Communication.Data;
using Lorronix.Communication.Messages;
using Lorronix.Library.Processes;
using Lorronix.Library.Serialization.Json;
using Lorronix.Monitor.Library.Serialization;

namespace Lorronix.Monitor.Library.Communication.MessageHandlers
{
    internal sealed class ProcessKillMessageHandler : IMessageHandler
    {
        private readonly IProcessService _processService;
        private readonly ISystemTextJsonSerializer _systemTextJsonSerializer;
        private readonly IMessageSenderService _messageSenderService;

        public ProcessKillMessageHandler(
            IProcessService processService,
            ISystemTextJsonSerializer systemTextJsonSerializer,
            IMessageSenderService messageSenderService)
        {
            _processService = processService;
            _systemTextJsonSerializer = systemTextJsonSerializer;
            _messageSenderService = messageSenderService;
        }

        #region IMessageHandler

        public bool CanHandle(string command)
        {
            return command.Equals("KillProcess", StringComparison.Ordinal);
        }

        /// <summary>
        /// Entry point for the message pipeline; it runs InternalHandle with no cancellation token.
        /// </summary>
        public async void Handle(MessageDefinition messageDefinition)
        {
            await InternalHandle(messageDefinition, CancellationToken.None);
        }

        #endregion

        #region Internal methods

        internal async Task InternalHandle(MessageDefinition messageDefinition, CancellationToken cancellationToken)
        {
            await using Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(messageDefinition.Data));

            ProcessData processData = await _systemTextJsonSerializer.DeserializeAsync(stream, MonitorJsonSerializerContext.Default.ProcessData, cancellationToken);
            if (processData.Name.Equals(CommunicationIds.Monitor, StringComparison.Ordinal))
            {
                // Both special names throw before any status message is sent, pointing the sender
                // to the CloseProcess command, which stops these components through their own
                // paths instead of killing them.
                throw new InvalidOperationException("Operation not supported. Use Close instead");
            }
            else if (processData.Name.Equals(CommunicationIds.NetworkingServer, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Operation not supported. Use Close instead");
            }

            await KillProcessAsync(processData);
        }

        #endregion

        #region Private methods

        // It kills the process, we don't catch any event from process
        private async Task KillProcessAsync(ProcessData processData)
        {
            // The Closing status goes out before the kill. Both status sends use
            // CancellationToken.None, so neither depends on a caller's token.
            await _messageSenderService.Send(new Message<StatusData>
            {
                Type = "StatusChanged",
                Data = new StatusData
                {
                    Group = processData.Name,
                    Name = CommunicationIds.Closing
                }
            }, CancellationToken.None);

            _processService.KillProcess(processData.Name);

            // Sent as soon as KillProcess returns, with nothing read back from the kill itself.
            await _messageSenderService.Send(new Message<StatusData>
            {
                Type = "StatusChanged",
                Data = new StatusData
                {
                    Group = processData.Name,
                    Name = CommunicationIds.Closed
                }
            }, CancellationToken.None);
        }

        #endregion
    }
}
