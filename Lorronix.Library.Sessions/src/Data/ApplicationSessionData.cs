/*
 * Describes an application within session data by identifier, name and version; the constructor
 * sets all three without checking for null.
 */
namespace Lorronix.Library.Sessions.Data {
    public class ApplicationSessionData {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public ApplicationSessionData(string identifier, string name, string version) {
            Identifier = identifier;
            Name = name;
            Version = version;
        }
    }
}
