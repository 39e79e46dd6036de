/*
 * Lists, refreshes and looks up applications like IApplicationProvider, but Get here returns a
 * nullable result.
 */
namespace Lorronix.Applications.Provider.Modes
{
    public interface IModeApplicationProvider
    {
        IEnumerable<ApplicationData> Applications { get; }

        Task Update(CancellationToken cancellationToken);
        Task<ApplicationData?> Update(string identifier, CancellationToken cancellationToken);
        ApplicationData? Get(string identifier);
    }
}
