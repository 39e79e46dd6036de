/*
 * Holds a poll token and endpoint, both passed to the constructor and read-only afterwards.
 */
using System.Text.Json.Serialization;

namespace Lorronix.Library.Content.Nextcloud.DataModel

{
    public class LoginPoll

    {
        public string Token { get; }

        public string Endpoint { get; }

        /// <summary>
        /// With no setters, System.Text.Json fills these through the constructor parameters.
        /// </summary>
        [JsonConstructor]
        public LoginPoll ( string token, string endpoint )

        {
            Token = token;

            Endpoint = endpoint;
        }
    }
}
