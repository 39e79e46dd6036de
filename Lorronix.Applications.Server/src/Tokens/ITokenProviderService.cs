/*
 * Builds a token string from a sequence of claims.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Lorronix.Applications.Server.Tokens
{
	public interface ITokenProviderService
	{
		string Generate(IEnumerable<Claim> claims);
	}
}
