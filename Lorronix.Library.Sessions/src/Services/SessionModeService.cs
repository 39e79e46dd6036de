/*
 * Stores a mode choice for each session in user settings. An in-memory settings object taken from
 * options is edited, then written back through the user settings writer as one section. Sessions
 * is treated as a sequence that is never changed in place, so every change builds a new list and
 * assigns it. Lookups compare identifiers ordinally, and the first match wins. Add always writes;
 * the removal methods write only when an entry was actually removed.
 */
using Microsoft.Extensions.Options;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.File.UserSettings;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace Lorronix.Library.Sessions.Services;

internal sealed class SessionModeService : ISessionModeService
{
    private readonly IUserSettingsWriterService _userSettingsWriterService;
    /// <summary>
    /// Name of the settings section that every write targets.
    /// </summary>
    private readonly string _userSettingsSectionName;
    private readonly SessionModeUserSettings _sessionModeUserSettings;

    public SessionModeService(
        IOptions<SessionModeUserSettings> sessionModeUserSettingsAccessor,
        IUserSettingsWriterService userSettingsWriterService,
        string userSettingsSectionName)
    {
        _userSettingsWriterService = userSettingsWriterService;

        _userSettingsSectionName = userSettingsSectionName;
        _sessionModeUserSettings = sessionModeUserSettingsAccessor.Value;
        // Makes sure Sessions is not null, so the later LINQ calls never run on null.
        _sessionModeUserSettings.Sessions ??= [];
    }

    /// <summary>
    /// Adding an id that is already stored appends a second entry, and Get keeps returning the
    /// older one.
    /// </summary>
    public async Task Add(string sessionIdentifier, SessionMode sessionMode, CancellationToken cancellationToken)
    {
        var sessionModesList = _sessionModeUserSettings.Sessions.ToList();

        sessionModesList.Add(new SessionModeData()
        {
            SessionIdentifier = sessionIdentifier,
            SessionMode = sessionMode
        });

        _sessionModeUserSettings.Sessions = sessionModesList;

        await SerializeUserSettings(cancellationToken);
    }

    public SessionMode? Get(string sessionIdentifier)
    {
        var sessionModeData = _sessionModeUserSettings.Sessions
            .FirstOrDefault(s => s.SessionIdentifier.Equals(sessionIdentifier, StringComparison.Ordinal));

        if (sessionModeData is not null)
        {
            return sessionModeData.SessionMode;
        }

        return null;
    }

    public async Task RemoveIfNotInCollection(IEnumerable<string> haystack, CancellationToken cancellationToken)
    {
        // All ids to remove are collected before any removal, and an id stored twice appears
        // twice, so both entries go. Example: with a, b and c stored and a haystack of b alone, a
        // and c are removed and the settings are written once.
        var sessionIdentifiersToRemove = _sessionModeUserSettings.Sessions.Select(s => s.SessionIdentifier)
            .ToArray().Where(s => !haystack.Any(ss => ss.Equals(s, StringComparison.Ordinal))).ToArray();

        foreach (var sessionIdentifierToRemove in sessionIdentifiersToRemove)
        {
            RemoveSession(sessionIdentifierToRemove);
        }

        if (sessionIdentifiersToRemove.Any())
        {
            await SerializeUserSettings(cancellationToken);
        }
    }

    public async Task Remove(string sessionIdentifier, CancellationToken cancellationToken)
    {
        if (RemoveSession(sessionIdentifier))
        {
            await SerializeUserSettings(cancellationToken);
        }
    }

    /// <summary>
    /// Removes only the first entry that matches the id and reports whether one was found.
    /// </summary>
    private bool RemoveSession(string sessionIdentifier)
    {
        var sessionModeData = _sessionModeUserSettings.Sessions
            .FirstOrDefault(s => s.SessionIdentifier.Equals(sessionIdentifier, StringComparison.Ordinal));

        if (sessionModeData is not null)
        {
            var sessionModesList = _sessionModeUserSettings.Sessions.ToList();

            sessionModesList.Remove(sessionModeData);
            _sessionModeUserSettings.Sessions = sessionModesList;

            return true;
        }

        return false;
    }

    private async Task SerializeUserSettings(CancellationToken cancellationToken)
    {
        await _userSettingsWriterService.Write(_userSettingsSectionName, _sessionModeUserSettings, cancellationToken);
    }
}
