/*
 * Contract for turning a set of claims into a token string.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Lorronix.Library.Services.Communication;

public interface ITokenProviderService
{
    string Generate(IEnumerable<Claim> claims);
}
