/*
 * Supplies the session hub's base address from the configured service options. The options value
 * is read once in the constructor, and Get returns its Url as configured.
 */
using Microsoft.Extensions.Options;
using System;
using Lorronix.Library.Sessions.Configuration;

namespace Lorronix.Library.Sessions.Services;

internal sealed class SessionHubBaseAddressProvider : ISessionHubBaseAddressProvider
{
    private readonly SessionServiceOptions _sessionServiceOptions;

    public SessionHubBaseAddressProvider(IOptions<SessionServiceOptions> sessionServiceOptionsAccessor)
    {
        _sessionServiceOptions = sessionServiceOptionsAccessor.Value;
    }

    public Uri Get() => _sessionServiceOptions.Url;
}
