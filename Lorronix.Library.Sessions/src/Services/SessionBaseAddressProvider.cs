/*
 * Supplies the base address for the session HTTP clients by returning the Url of the bound
 * SessionServiceOptions, which is read once in the constructor and kept.
 */
using System;
using Microsoft.Extensions.Options;
using Lorronix.Library.Sessions.Configuration;

namespace Lorronix.Library.Sessions.Services
{
    internal sealed class SessionBaseAddressProvider : ISessionBaseAddressProvider
    {
        private readonly SessionServiceOptions _sessionServiceOptions;

        public SessionBaseAddressProvider(IOptions<SessionServiceOptions> sessionServiceOptionsAccessor)
        {
            _sessionServiceOptions = sessionServiceOptionsAccessor.Value;
        }

        public Uri Get()
        {
            return _sessionServiceOptions.Url;
        }
    }
}
