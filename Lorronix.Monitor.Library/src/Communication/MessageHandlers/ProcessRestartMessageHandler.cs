/*
 * Handles the Restart command by rebooting the machine through the shutdown command and then
 * exiting the application. The work runs on the application dispatcher, and in the Development
 * environment only a log line is written. Otherwise the handler subscribes to the process
 * service's exit event and launches shutdown with a restart switch and a five-second delay. When
 * the process named Restart ends with code 0, the application exit is dispatched; any other code
 * is logged.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using Lorronix.Applications.Application;
using Lorronix.Communication.Messages;
using Lorronix.Library.Processes;
using Lorronix.Library.Processes.Events;

namespace Lorronix.Monitor.Library.Communication.MessageHandlers
{
    internal sealed partial class ProcessRestartMessageHandler : IMessageHandler
    {
        private readonly IApplicationDispatcherService _applicationDispatcherService;
        private readonly IApplicationExitService _applicationExitService;
        private readonly IHostEnvironment _hostEnvironment;
        private readonly ILogger<ProcessRestartMessageHandler> _logger;
        private readonly IProcessService _processService;

        public ProcessRestartMessageHandler(
            IApplicationDispatcherService applicationDispatcherService,
            IApplicationExitService applicationExitService,
            IHostEnvironment hostEnvironment,
            ILogger<ProcessRestartMessageHandler> logger,
            IProcessService processService)
        {
            _applicationDispatcherService = applicationDispatcherService;
            _applicationExitService = applicationExitService;
            _hostEnvironment = hostEnvironment;
            _logger = logger;
            _processService = processService;
        }

        #region IMessageHandler

        public bool CanHandle(string command)
        {
            return command.Equals("Restart", StringComparison.Ordinal);
        }

        public void Handle(MessageDefinition messageDefinition)
        {
            _applicationDispatcherService.Dispatch(() => {
                if (_hostEnvironment.IsDevelopment())
                {
                    _logger.LogInformation("Fake restart");
                }
                else
                {
                    _logger.LogInformation("Restarting (machine)...");
                    // Subscribed before launch so an early exit of the shutdown process is not
                    // missed; the handler unsubscribes itself when that process ends.
                    _processService.OnProcessExited += OnRestartProcessExited;
                    // The launch is named Restart, which is the name OnRestartProcessExited
                    // matches on. For the Windows shutdown command, /r asks for a restart and /t 5
                    // sets a five-second delay.
                    _processService.LaunchProcess("Restart", "shutdown", "/r /t 5", true);
                }
            });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// When the command process ends, the application exits if the command was accepted.
        /// </summary>
        private void OnRestartProcessExited(object? sender, ProcessExitedEventArgs e)
        {
            // Exits reported under any other name are ignored and leave the subscription in place.
            if (e.Name.Equals("Restart", StringComparison.Ordinal))
            {
                _processService.OnProcessExited -= OnRestartProcessExited;
                CheckProcessLaunchSuccessful(e.Name, e.ExitCode, _applicationExitService.Exit);
            }
        }

        /// <summary>
        /// Exit code 0 means the command was accepted, and the callback is queued on the
        /// dispatcher. For example, code 1 is only logged and the application keeps running.
        /// </summary>
        private void CheckProcessLaunchSuccessful(string name, int errorCode, Action callback)
        {
            if (errorCode == 0)
            {
                _applicationDispatcherService.Dispatch(callback);
            }
            else
            {
                _logger.LogError("Process {Name} ended with error code {ErrorCode}", name, errorCode);
            }
        }

        #endregion
    }
}
