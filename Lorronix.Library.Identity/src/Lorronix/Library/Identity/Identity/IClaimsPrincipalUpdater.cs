/*
 * Internal contract that rebuilds the current principal from an access token.
 */
using System.Threading.Tasks;

namespace Lorronix.Library.Identity.Identity;

internal interface IClaimsPrincipalUpdater
{
    Task Update(string? accessToken);
}
