/*
 * Base for the session payloads: an application, an optional scene list, an optional default scene
 * index and a description.
 */
using System.Collections.Generic;
namespace Lorronix.Library.Sessions.Data {
    public class SessionData {
        public ApplicationSessionData Application { get; set; }
        public IList<SceneSessionData>? Scenes { get; set; }
        public int? DefaultSceneIndex { get; set; }
        public string Description { get; set; }
    }
}
