/*
 * Holds the optional user on whose behalf messages are processed.
 */
using System.Security.Claims;

namespace Lorronix.Applications.Server.Communication;

public class MessageProcessorContext
{
    public ClaimsPrincipal? ClaimsPrincipal { get; set; }
}
