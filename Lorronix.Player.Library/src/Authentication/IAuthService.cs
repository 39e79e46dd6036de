/*
 * Contract that gives read access to authentication data and a logo word string.
 */
namespace Lorronix.Player.Library.Authentication;

public interface IAuthService
{
	AuthData Data { get; }

	string GetLogoWord();
}
