/*
 * Merges the application lists of every enabled backend, in the order the backends were
 * registered. A failing backend ends the merge at once: its failed Result is returned and the
 * applications gathered so far are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentResults;

namespace Lorronix.Content.Applications.Services
{
    internal sealed class ApplicationsProvider : IApplicationsProvider
    {
        private readonly IEnumerable<IApplicationsProviderBackend> _applicationsProviderBackends;

        public ApplicationsProvider(IEnumerable<IApplicationsProviderBackend> applicationsProviderBackends)
        {
            _applicationsProviderBackends = applicationsProviderBackends;
        }

        public async Task<Result<IEnumerable<ApplicationData>>> GetAll(CancellationToken cancellationToken)
        {
            var applications = new List<ApplicationData>();

            foreach (var applicationsProviderBackend in _applicationsProviderBackends.Where(b => b.Enabled))
            {
                var result = await applicationsProviderBackend.GetAll(cancellationToken);
                if (!result.IsSuccess)
                {
                    return result;
                }

                // The earlier backends' identifiers are snapshotted before AddRange, so the first
                // backend to supply an identifier wins. Duplicates within one backend's own result
                // are all kept. Example: A gives x and B gives x and y, so the list is x from A
                // and y from B.
                var applicationIdentifiers = applications.ConvertAll(a => a.Identifier);
                applications.AddRange(result.Value.Where(a => !applicationIdentifiers.Contains(a.Identifier, StringComparer.Ordinal)));
            }

            return Result.Ok<IEnumerable<ApplicationData>>(applications);
        }
    }
}
