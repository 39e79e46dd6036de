/*
 * Describes one scene by identifier, file name, name and version; SessionData.Scenes holds a list
 * of these, and the constructor sets all four without checks.
 */
namespace Lorronix.Library.Sessions.Data {
    public class SceneSessionData {
        public string Identifier { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public SceneSessionData(string identifier, string fileName, string name, string version) {
            Identifier = identifier;
            FileName = fileName;
            Name = name;
            Version = version;
        }
    }
}
