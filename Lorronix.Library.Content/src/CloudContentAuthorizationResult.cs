/*
 * Outcome returned by Authorize: Success (zero) or Failed (one).
 */
namespace Lorronix.Library.Content
{
	public enum CloudContentAuthorizationResult
	{
		Success = 0,
		Failed = 1
	}
}
