/*
 * Supplies the base address used for application update requests by combining the communication
 * service's server address with the configured updates endpoint. The options are read once, in the
 * constructor. Everything else in the update flow is inherited from the base service.
 */
using System.IO.Abstractions;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Updates;
using Lorronix.Library.Core.Progress;
using Lorronix.Library.File.Files;
using Lorronix.Monitor.Library.Communication;
using Lorronix.Monitor.Library.Configuration;

namespace Lorronix.Monitor.Library.Applications;

internal sealed class MonitorApplicationUpdateService : Lorronix.Applications.Application.ApplicationUpdateService
{
    private readonly ICommunicationService _communicationService;
    private readonly CommunicationOptions _communicationOptions;

    public MonitorApplicationUpdateService(
        IApplicationUpdater applicationUpdater, 
        ICommunicationService communicationService,
        IFileDownloader fileDownloader,
        IFileSystem fileSystem,
        IOptions<CommunicationOptions> communicationOptionsAccessor, 
        IProgressFactory progressFactory) 
        : base(applicationUpdater, fileDownloader, fileSystem, progressFactory)
    {
        _communicationService = communicationService;
        _communicationOptions = communicationOptionsAccessor.Value;
    }

    protected override Uri GetApplicationUpdatesBaseAddress()
    {
        var baseAddress = _communicationService.GetServerAddress();

        return new Uri(baseAddress, _communicationOptions.UpdatesEndpoint);
    }
}
