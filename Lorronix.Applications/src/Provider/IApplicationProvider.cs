/*
 * Reads application data and refreshes it, either for all applications or for a single identifier.
 */
namespace Lorronix.Applications.Provider
{
    public interface IApplicationProvider
    {
        IEnumerable<ApplicationData> Applications { get; }

        ApplicationData Get(string identifier);
        Task Update(CancellationToken cancellationToken);
        /// <summary>
        /// Unlike Get, the single-identifier update returns a nullable result, so callers must
        /// handle null.
        /// </summary>
        Task<ApplicationData?> Update(string identifier, CancellationToken cancellationToken);
    }
}
