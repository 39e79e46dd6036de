/*
 * Handles the CloseProcess command by reading a JSON ProcessData from the message and closing the
 * process it names. The monitor itself and the networking server are special-cased by name. Any
 * other name goes to the process service, which first tries a close and falls back to a kill when
 * that close returns false. Closing the monitor is pushed through the application dispatcher,
 * where the communication service is stopped before the application exits.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Applications.Application;
using Lorronix.Communication.Data;
using Lorronix.Communication.Messages;
using Lorronix.Library.Processes;
using Lorronix.Library.Serialization.Json;
using Lorronix.Monitor.Library.Serialization;

namespace Lorronix.Monitor.Library.Communication.MessageHandlers
{
    internal sealed class ProcessCloseMessageHandler : IMessageHandler
    {
        private readonly IApplicationDispatcherService _applicationDispatcherService;
        private readonly IApplicationExitService _applicationExitService;
        private readonly ICommunicationService _communicationService;
        private readonly INetworkingServerCommunicationHandler _networkingServerCommunicationHandler;
        private readonly IProcessService _processService;
        private readonly ISystemTextJsonSerializer _systemTextJsonSerializer;

        public ProcessCloseMessageHandler(
            IApplicationDispatcherService applicationDispatcherService,
            IApplicationExitService applicationExitService,
            ICommunicationService communicationService,
            INetworkingServerCommunicationHandler networkingServerCommunicationHandler,
            IProcessService processService,
            ISystemTextJsonSerializer systemTextJsonSerializer)
        {
            _applicationDispatcherService = applicationDispatcherService;
            _applicationExitService = applicationExitService;
            _communicationService = communicationService;
            _networkingServerCommunicationHandler = networkingServerCommunicationHandler;
            _processService = processService;
            _systemTextJsonSerializer = systemTextJsonSerializer;
        }

        #region IMessageHandler

        public bool CanHandle(string command)
        {
            return command.Equals("CloseProcess", StringComparison.Ordinal);
        }

        /// <summary>
        /// Entry point for the message pipeline. It runs the awaitable InternalHandle with no
        /// cancellation token and gives control back to the pipeline at the first await that does
        /// not complete at once.
        /// </summary>
        public async void Handle(MessageDefinition messageDefinition)
        {
            await InternalHandle(messageDefinition, CancellationToken.None);
        }

        #endregion

        #region Internal methods

        internal async Task InternalHandle(MessageDefinition messageDefinition, CancellationToken cancellationToken)
        {
            // The Data string is re-encoded as UTF-8 bytes so the stream-based deserializer can
            // read it with the source-generated ProcessData metadata. The stream is disposed when
            // the method ends.
            await using Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(messageDefinition.Data));

            ProcessData processData = await _systemTextJsonSerializer.DeserializeAsync(stream, MonitorJsonSerializerContext.Default.ProcessData, cancellationToken);
            if (processData.Name.Equals(CommunicationIds.Monitor, StringComparison.Ordinal))
            {
                CloseMonitor();
            }
            else if (processData.Name.Equals(CommunicationIds.NetworkingServer, StringComparison.Ordinal))
            {
                await _networkingServerCommunicationHandler.StopNetworkingServer(cancellationToken);
            }
            else if (!_processService.CloseProcess(processData.Name))
            {
                // Reached only when CloseProcess returns false for the name, so a process that
                // closes normally is never killed.
                _processService.KillProcess(processData.Name);
            }
        }

        #endregion

        #region Private methods

        private void CloseMonitor()
        {
            _applicationDispatcherService.Dispatch(Dispatch);
        }

        /// <summary>
        /// Runs on the dispatcher. The communication service is stopped first, so messaging has
        /// ended before Exit is called.
        /// </summary>
        private async void Dispatch()
        {
            await _communicationService.Stop(CancellationToken.None);

            _applicationExitService.Exit();
        }

        #endregion
    }
}
