/*
 * Contract for deciding whether content account validation is needed, and then running it.
 */
namespace Lorronix.Applications.Content;

public interface IContentAccountValidator
{
    Task<bool> HasToValidate(CancellationToken cancellationToken);
    Task Validate(CancellationToken cancellationToken);
}
