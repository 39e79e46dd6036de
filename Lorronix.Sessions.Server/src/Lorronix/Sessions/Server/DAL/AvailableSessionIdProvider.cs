/*
 * Produces a session id that no stored session uses by drawing candidates from the id provider and
 * rejecting any that the data manager can already fetch.
 */
using Lorronix.Sessions.Core;

namespace Lorronix.Sessions.Server.DAL;

internal sealed class AvailableSessionIdProvider : IAvailableSessionIdProvider
{
    private readonly ISessionIdProvider _sessionIdProvider;
    private readonly ISessionDataManager _sessionDataManager;

    public AvailableSessionIdProvider(
        ISessionIdProvider sessionIdProvider,
        ISessionDataManager sessionDataManager)
    {
        _sessionIdProvider = sessionIdProvider;
        _sessionDataManager = sessionDataManager;
    }

    public async Task<string> GetAvailableSessionId()
    {
        var sessionId = _sessionIdProvider.Get();
        // The loop has no retry limit and keeps drawing until a lookup fails.
        while (!await IsAvailable(sessionId))
        {
            sessionId = _sessionIdProvider.Get();
        }
        return sessionId;
    }

    /// <summary>
    /// An id counts as available whenever the lookup result is not successful, so any failed lookup
    /// marks it free, not only a missing record.
    /// </summary>
    public async Task<bool> IsAvailable(string sessionId) => !(await _sessionDataManager.Get(sessionId)).IsSuccess;
}
