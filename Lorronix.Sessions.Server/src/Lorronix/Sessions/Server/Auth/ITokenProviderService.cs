using System.Collections.Generic;
using System.Security.Claims;

namespace Lorronix.Sessions.Server.Auth
{
    /// <summary>
    /// Service to generate JSON Web Tokens.
    /// </summary>
    public interface ITokenProviderService
    {
        /// <summary>
        /// Generate a JSON Web Token from a set of claims.
        /// </summary>
        /// <param name="claims">
        /// The collection of claims to include in the JSON Web Token.
        /// Any existing claim with the same type will be merged into a string array.
        /// </param>
        /// <returns>
        /// The signed JSON Web Token.
        /// </returns>
        string Generate(IEnumerable<Claim> claims);
    }
}
