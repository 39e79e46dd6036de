/*
 * Holds a user's identifier, user name, given and last names and organization as a value type
 * whose properties only this assembly can change after construction.
 */
namespace Lorronix.Library.Identity
{
    /// <summary>
    /// Represents a user
    /// </summary>
    public struct UserInfo
    {
        public string Id { get; internal set; }

        public string UserName { get; internal set; }

        public string Name { get; internal set; }

        public string LastName { get; internal set; }

        public string Organization { get; internal set; }

        /// <summary>
        /// Stores each argument as given, with no null checks; a default UserInfo leaves all five
        /// properties null.
        /// </summary>
        public UserInfo(string id, string userName, string name, string lastName, string organization)
        {
            Id = id;
            UserName = userName;
            Name = name;
            LastName = lastName;
            Organization = organization;
        }
    }
}
