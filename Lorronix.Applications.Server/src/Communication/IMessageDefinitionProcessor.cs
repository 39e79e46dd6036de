/*
 * Contract for processing raw message bytes on behalf of an optional user.
 */
using System.Security.Claims;

namespace Lorronix.Applications.Server.Communication;

public interface IMessageDefinitionProcessor
{
    Task Process(ClaimsPrincipal? claimsPrincipal, byte[] data);
}
