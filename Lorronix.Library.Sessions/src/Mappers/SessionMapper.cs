/*
 * Maps session API client models into the library's session data types through Mapperly, which
 * generates the bodies of the partial methods at build time. RequiredMappingStrategy.Target makes
 * Mapperly report any target member that has no source. The client model has no session mode, so
 * the mapper looks it up by session id in the injected mode service.
 */
using Riok.Mapperly.Abstractions;
using System.Collections.Generic;
using Lorronix.Library.Sessions.Clients;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;
using S = Lorronix.Library.Sessions.Data.SceneSessionData;

namespace Lorronix.Library.Sessions.Mappers;

[Mapper(RequiredMappingStrategy = RequiredMappingStrategy.Target)]
public sealed partial class SessionMapper
{
    private readonly ISessionModeService _sessionModeService;

    public SessionMapper(ISessionModeService sessionModeService)
    {
        _sessionModeService = sessionModeService;
    }

    [MapProperty(nameof(SessionModel.SessionId), nameof(IndexSessionData.Mode), Use = nameof(GetSessionMode))]
    [MapProperty(nameof(SessionModel.Scenes), nameof(IndexSessionData.Scenes), Use = nameof(MapToListOfSceneSessionData))]
    public partial IndexSessionData SessionModelToIndexSessionData(SessionModel sessionModel);

    [MapProperty(nameof(Application.Identifier), nameof(ApplicationSessionData.Identifier))]
    [MapProperty(nameof(Application.Name), nameof(ApplicationSessionData.Name))]
    [MapProperty(nameof(Application.Version), nameof(ApplicationSessionData.Version))]
    public partial ApplicationSessionData MapApplication(Application application);

    public partial S MapSceneToSessionScene(Scene scene);

    private SessionMode GetSessionMode(string sessionId)
    {
        // An id with no stored mode entry falls back to Cloud.
        return _sessionModeService.Get(sessionId) ?? SessionMode.Cloud;
    }

    private partial List<S>? MapToListOfSceneSessionData(ICollection<Scene>? source);

    /// <summary>
    /// Keeps the clock time of the value and drops its offset.
    /// </summary>
    private static DateTime MapDate(DateTimeOffset date) => date.DateTime;
}
