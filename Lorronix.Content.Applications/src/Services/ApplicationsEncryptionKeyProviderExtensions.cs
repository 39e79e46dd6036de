/*
 * Adds single-item lookups on top of the batch encryption key provider. Each overload wraps its id
 * or identifier in a one-element array, passes batch failures through with their errors, and
 * returns the first key's value.
 */
using FluentResults;

namespace Lorronix.Content.Applications.Services;

public static class ApplicationsEncryptionKeyProviderExtensions
{
    /// <summary>
    /// Wraps a single id as a one-element batch and returns only the first key; if the batch call
    /// succeeds with no entries, a failure is returned.
    /// </summary>
    public static async System.Threading.Tasks.Task<Result<string>> Get(this IApplicationsEncryptionKeyProvider applicationsEncryptionKeyProvider, int id, CancellationToken cancellationToken)
    {
        var result = await applicationsEncryptionKeyProvider.Get((new[] { id }), cancellationToken);

        if (!result.IsSuccess)
        {
            // Result.Fail(errors) keeps the provider's original errors, unlike the empty-batch
            // case, which creates a new message.
            return Result.Fail(result.Errors);
        }

        if (!result.Value.Any())
        {
            return Result.Fail<string>("No encryption key found for the application.");
        }

        return Result.Ok<string>(result.Value.First().EncryptionKey);
    }

    /// <summary>
    /// Same flow as the id overload but keyed by the string identifier; an empty successful batch
    /// becomes a failure.
    /// </summary>
    public static async System.Threading.Tasks.Task<Result<string>> Get(this IApplicationsEncryptionKeyProvider applicationsEncryptionKeyProvider, string identifier, CancellationToken cancellationToken)
    {
        var result = await applicationsEncryptionKeyProvider.Get((new[] { identifier }), cancellationToken);

        if (!result.IsSuccess)
        {
            return Result.Fail(result.Errors);
        }

        if (!result.Value.Any())
        {
            return Result.Fail<string>("No encryption key found for the application.");
        }

        return Result.Ok<string>(result.Value.First().EncryptionKey);
    }
}
