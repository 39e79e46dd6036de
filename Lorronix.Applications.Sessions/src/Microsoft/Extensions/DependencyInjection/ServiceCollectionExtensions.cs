using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Sessions.Cloud;
using Lorronix.Library.Identity;
using Lorronix.Library.Sessions.Configuration;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// A collection of extension methods for the <see cref="IServiceCollection"/> interface for providing additional dependency injection functionality.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the <see cref="ICloudContentDownloaderService"/> interface to a singleton instance of the <see cref="DefaultCloudContentDownloaderService"/> class.
    /// </summary>
    /// <param name="services">The service collection to extend.</param>
    public static void AddContentDownloader(this IServiceCollection services)
    {
        services.AddSingleton<ICloudContentDownloaderService, DefaultCloudContentDownloaderService>();
    }

    /// <summary>
    /// Registers a configuration action with a singleton instance of the <see cref="IPostConfigureOptions{TOptions}"/> interface using the <see cref="SessionCommunicationOptions"/> class to provide the access token of the current identity context.
    /// </summary>
    /// <param name="services">The service collection to extend.</param>
    public static void ConfigureSessionCommunication(this IServiceCollection services)
    {
        // The factory defers resolving the identity options until the post-configure action is
        // first requested, so it uses whatever identity context is registered at that point.
        services.AddSingleton<IPostConfigureOptions<SessionCommunicationOptions>>(serviceProvider =>
        {
            IOptions<IdentityContext> identityContextAccessor = serviceProvider.GetRequiredService<IOptions<IdentityContext>>();
            
            // Only the default-named options instance is post-configured; named
            // SessionCommunicationOptions instances keep their own token provider.
            return new PostConfigureOptions<SessionCommunicationOptions>(Microsoft.Extensions.Options.Options.DefaultName, options =>
            {
                // The token is read on each invocation rather than captured here, so a token
                // refreshed in the identity context after configuration is still the one handed
                // out.
                options.AccessTokenProvider = () => identityContextAccessor.Value.AccessToken;
            });
        });
    }
}
