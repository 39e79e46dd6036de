/*
 * Defines string keys for session telemetry properties: the session's id and duration, plus the
 * application and scene, each described by id, name and version.
 */
namespace Lorronix.Sessions.Server.Telemetry
{
    public static class PropertyNames
    {
        /// <summary>
        /// The dotted "Lorronix.Session." prefix groups all session tags under one namespace.
        /// </summary>
        public const string LorronixSessionIdPropertyName = "Lorronix.Session.Id";
        /// <summary>
        /// Holds the session duration key under the same session prefix as the id key.
        /// </summary>
        public const string LorronixSessionDurationPropertyName = "Lorronix.Session.Duration";
        /// <summary>
        /// Application and scene keys nest one segment deeper, so each subject's id, name and
        /// version share a common sub-prefix.
        /// </summary>
        public const string LorronixSessionApplicationIdPropertyName = "Lorronix.Session.Application.Id";
        public const string LorronixSessionApplicationNamePropertyName = "Lorronix.Session.Application.Name";
        public const string LorronixSessionApplicationVersionPropertyName = "Lorronix.Session.Application.Version";
        public const string LorronixSessionSceneIdPropertyName = "Lorronix.Session.Scene.Id";
        public const string LorronixSessionSceneNamePropertyName = "Lorronix.Session.Scene.Name";
        public const string LorronixSessionSceneVersionPropertyName = "Lorronix.Session.Scene.Version";
    }
}
