using Microsoft.Extensions.Configuration;
using Lorronix.Applications.Provider;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;
using ApplicationMetadata = Lorronix.Metadata.Applications.ApplicationMetadata;

namespace Lorronix.Player.Library.Sessions;

/// <summary>
/// Populates the <see cref="IndexSessionData.NetworkingHostUrl"/> of a session data that can be joined
/// using cloud communication and using Unreal engine.
/// </summary>
internal sealed class CloudUnrealSessionIndexDataProcessor : ISessionIndexDataProcessor
{
    // ReSharper disable once ConvertToConstant.Global
    public int Weight => 0;

    /// <summary>
    /// Used to resolve the session's application, whose engine decides whether a networking address
    /// is added.
    /// </summary>
    private readonly IApplicationProvider _applicationProvider;
    private readonly Uri _networkingUrl;

    /// <summary>
    /// Creates a new instance of <see cref="CloudUnrealSessionIndexDataProcessor"/> class.
    /// </summary>
    /// <param name="applicationProvider">The application provider instance.</param>
    /// <param name="configuration">The configuration instance.</param>
    public CloudUnrealSessionIndexDataProcessor(IApplicationProvider applicationProvider,
        IConfiguration configuration)
    {
        _applicationProvider = applicationProvider;
        // The address is read once at construction, so changes to this configuration key take
        // effect only when a new processor is created.
        _networkingUrl = configuration.GetSection("Communication:Networking:Unreal:Url").Get<Uri>()!;
    }

    ///<inheritdoc />
    public void Process(IndexSessionData data)
    {
        // Local sessions are not processed
        if (data.Mode == SessionMode.Local)
        {
            // Local sessions keep whatever networking host address they already carry.
            return;
        }

        // Gets the application data from given application
        var applicationData = _applicationProvider.Get(data.Application.Identifier);
        // If application data is null, the sessions is not available
        if (applicationData is null)
        {
            // An application unknown to the provider leaves the session data unchanged.
            return;
        }
            
        // Gets the engine of the application
        ApplicationMetadata.EngineType? engine = null;
        // Local data takes precedence over cloud data when both exist; the cloud engine is only
        // consulted when there is no local copy.
        if (applicationData.LocalData is not null)
        {
            engine = applicationData.LocalData.Engine;
        }
        else if (applicationData.CloudData is not null)
        {
            engine = applicationData.CloudData.Engine;
        }

        // If engine is null or if engine is not Unreal, the session is not available
        if (engine is null or not ApplicationMetadata.EngineType.Unreal)
        {
            // Only Unreal sessions get an address, and a missing engine is treated the same as a
            // non-Unreal one.
            return;
        }
            
        // Populates the networking host URL
        data.NetworkingHostUrl = _networkingUrl.AbsoluteUri;
    }
}
