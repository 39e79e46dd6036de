/*
 * Asynchronously reports whether the identity account must be validated.
 */
namespace Lorronix.Applications.Content;

public interface IIdentityAccountValidator
{
    Task<bool> HasToValidate(CancellationToken cancellationToken);
}
