/*
 * String settings for an AES key and IV and a client password.
 */
namespace Networking.Server.Configuration
{
    public class ServerConfiguration
    {
        public string AESKey { get; set; }
        public string AESIV { get; set; }
        public string ClientPlainPassword { get; set; }
    }
}
