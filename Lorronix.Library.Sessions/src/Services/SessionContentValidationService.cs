/*
 * Checks a set of scenes before a session is built from them, and rejects the set when two or more
 * scenes share an identifier. On rejection it logs each duplicate group with its identifier and
 * returns a localized message that lists the file names of each group. On success the message is
 * empty.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Services;

internal sealed class SessionContentValidationService : ISessionContentValidationService
{
    private readonly IStringLocalizer _stringLocalizer;
    private readonly ILogger<SessionContentValidationService> _logger;

    public SessionContentValidationService(IStringLocalizer stringLocalizer, ILogger<SessionContentValidationService> logger)
    {
        _stringLocalizer = stringLocalizer;
        _logger = logger;
    }

    /// <summary>
    /// On failure the message is a localized header line, then one line such as " - a.scene,
    /// b.scene" for each group. The identifiers appear only in the warning log.
    /// </summary>
    public bool ValidateSessionContent(IEnumerable<SceneSessionData> sceneData, out string errorMessage)
    {
        var duplicatedScenes = CheckDuplicatedScenes(sceneData);

        if (duplicatedScenes.Length > 0)
        {
            var sceneGroupsLogSb = new StringBuilder();
            var errorMessageBuilder = new StringBuilder();
            errorMessageBuilder.AppendLine(_stringLocalizer["Session_CreateSessionErrorDuplicatedScenes"]);

            foreach (var group in duplicatedScenes)
            {
                sceneGroupsLogSb.Append("[Identifier = ").Append(group.Key).Append("] [Scenes: ").AppendJoin(", ", group.Select(g => g.FileName)).AppendLine("]");
                errorMessageBuilder.Append(" - ").AppendJoin(", ", group.Select(g => g.FileName)).AppendLine();
            }

            _logger.LogWarning("The following duplicate scenes have been found:\n{SceneGroups}", sceneGroupsLogSb.ToString());
            errorMessage = errorMessageBuilder.ToString();
            return false;
        }

        errorMessage = string.Empty;
        return true;
    }

    private static IGrouping<string, SceneSessionData>[] CheckDuplicatedScenes(IEnumerable<SceneSessionData> scenesData)
    {
        // Identifiers are compared ordinally, so "Intro" and "intro" are different. The input x,
        // y, x yields one group keyed "x" that holds two scenes.
        return scenesData
            .GroupBy(s => s.Identifier, StringComparer.Ordinal)
            .Where(g => g.Count() > 1).ToArray();
    }
}
