/*
 * Message carrying an application description and its scenes. The scene sequence is kept as the
 * same reference, so a lazy sequence is evaluated again each time it is enumerated.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Messages;

[ExcludeFromCodeCoverage]
public class SessionContentUpdatedMessage
{
    public ApplicationSessionData Application { get; }
    public IEnumerable<SceneSessionData> Scenes { get; }

    public SessionContentUpdatedMessage(ApplicationSessionData application, IEnumerable<SceneSessionData> scenes)
    {
        Application = application;
        Scenes = scenes;
    }
}
