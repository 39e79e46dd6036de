/*
 * Looks up the encryption keys of applications, selected either by numeric id or by identifier
 * string. Both public overloads turn their input into a filter and pass it to the private Get.
 * That method fetches the full application list from the client, filters it in memory and maps
 * each match to ApplicationEncryptionData. Failures come back as a failed Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Content.Applications.Clients;

namespace Lorronix.Content.Applications.Services
{
    public class ApplicationsEncryptionKeyProvider : IApplicationsEncryptionKeyProvider
    {
        private readonly IServiceProvider _serviceProvider;

        public ApplicationsEncryptionKeyProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public virtual async Task<Result<IEnumerable<ApplicationEncryptionData>>> Get(
            IEnumerable<int> applicationIds,
            CancellationToken cancellationToken
        )
        {
            return await Get(a => applicationIds.Contains(a.Id), cancellationToken);
        }

        public virtual async Task<Result<IEnumerable<ApplicationEncryptionData>>> Get(
            IEnumerable<string> identifiers,
            CancellationToken cancellationToken
        )
        {
            // Applications with a null or empty Identifier never match, even if identifiers holds
            // an empty string, and the ordinal comparison makes matching case-sensitive.
            return await Get(
                a => !string.IsNullOrEmpty(a.Identifier) && identifiers.Contains(a.Identifier, StringComparer.Ordinal),
                cancellationToken
            );
        }

        private async Task<Result<IEnumerable<ApplicationEncryptionData>>> Get(
            Func<ApplicationModel, bool> predicate,
            CancellationToken cancellationToken
        )
        {
            // The client is resolved on every call and outside the try, so a missing registration
            // throws instead of producing a failed Result.
            var client = _serviceProvider.GetRequiredService<IApplicationsClient>();

            try
            {
                // ToArray runs the filter inside the try, so errors during enumeration are also
                // caught. Requested ids with no matching application are simply absent from the
                // result, not reported as errors.
                return Result.Ok<IEnumerable<ApplicationEncryptionData>>(
                    (
                            await client.GetAllAsync(true, false, false, false, cancellationToken)
                        ).Where(predicate)
                        .Select(a => new ApplicationEncryptionData(a.Id, a.Identifier, a.EncryptionKey))
                        .ToArray()
                );
            }
            catch (ApiException<ProblemDetails> ex)
            {
                // API problem responses use their Detail text as the message. Any other exception
                // gets the generic message below, and both keep the exception as the cause.
                return Result.Fail(new Error(ex.Result.Detail).CausedBy(ex));
            }
            catch (Exception ex)
            {
                return Result.Fail(new Error("Failed to retrieve application encryption key").CausedBy(ex));
            }
        }
    }
}
