/*
 * Prism event whose payload pairs application session data with its scenes' session data.
 */
using Prism.Events;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Events;

public class SessionContentUpdatedEvent : PubSubEvent<(ApplicationSessionData applicationSessionData, IEnumerable<SceneSessionData> sceneSessionData)> { }
