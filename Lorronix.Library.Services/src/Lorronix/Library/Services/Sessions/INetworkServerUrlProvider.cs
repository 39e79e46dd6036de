namespace Lorronix.Library.Services.Sessions;

/// <summary>
/// Picks the networking server URL handed to clients of the given version.
/// </summary>
public interface INetworkServerUrlProvider
{
    Uri? Get(string lorronixVersion);
}
