/*
 * Declares a response type with no members beyond its MessageResponse base.
 */
namespace Networking.Messages;

public class ConnectionReadyResponse : MessageResponse
{
}
