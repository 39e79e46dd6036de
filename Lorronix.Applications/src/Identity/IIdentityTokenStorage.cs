/*
 * Reads, writes and deletes one stored refresh token asynchronously; Read may return null.
 */
namespace Lorronix.Applications.Identity;

public interface IIdentityTokenStorage
{
    Task<string?> Read(CancellationToken cancellationToken);

    Task Write(string refreshToken, CancellationToken cancellationToken);

    Task Delete(CancellationToken cancellationToken);
}
