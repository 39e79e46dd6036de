/*
 * Gives the inherited update service the address of the update info endpoint, built from
 * configured options. Outside the Development environment, the configured base URL is treated as a
 * format string whose placeholder receives the major base short version. In Development it is used
 * as given.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Application;
using Lorronix.Applications.Updates;
using Lorronix.Library.Core.Progress;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.Files;
using System.Globalization;
using System.IO.Abstractions;

namespace Lorronix.Player.Library.Bootstrap;

internal sealed class PlayerApplicationUpdateService : ApplicationUpdateService
{
    private readonly IHostEnvironment _hostEnvironment;

    private readonly IVersionProvider _versionProvider;

    private readonly ApplicationUpdatesConfiguration _applicationUpdatesConfiguration;

    public PlayerApplicationUpdateService(IApplicationUpdater applicationUpdater,
                                          IFileDownloader fileDownloader,
                                          IFileSystem fileSystem,
                                          IHostEnvironment hostEnvironment,
                                          IOptions<ApplicationUpdatesConfiguration> applicationUpdatesConfigurationAccessor,
                                          IProgressFactory progressFactory,
                                          IVersionProvider versionProvider) : base(applicationUpdater, fileDownloader, fileSystem, progressFactory)
    {
        _applicationUpdatesConfiguration = applicationUpdatesConfigurationAccessor.Value;
        _hostEnvironment = hostEnvironment;
        _versionProvider = versionProvider;
    }

    protected override Uri GetApplicationUpdatesBaseAddress()
    {
        Uri baseAddress = _applicationUpdatesConfiguration.Url;
        if (!_hostEnvironment.IsDevelopment())
        {
            // OriginalString returns the text exactly as configured, so a {0} placeholder is
            // formatted as written; for example, a base ending in "/{0}/" with version "3" becomes
            // one ending in "/3/". Malformed braces make string.Format throw FormatException.
            baseAddress = new Uri(string.Format(CultureInfo.InvariantCulture,
                                                baseAddress.OriginalString,
                                                _versionProvider.GetMajorBaseShortVersionString()));
        }
        // Resolution follows URI rules: if the base lacks a trailing slash, its last segment is
        // replaced by the endpoint instead of extended.
        return new Uri(baseAddress, _applicationUpdatesConfiguration.InfoEndpoint);
    }
}
