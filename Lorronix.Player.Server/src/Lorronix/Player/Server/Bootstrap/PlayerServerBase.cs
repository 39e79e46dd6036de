using Lorronix.Applications.Server;
using Lorronix.Applications.Server.Configuration;

using Lorronix.Library.Core.Environments;
using Lorronix.Library.Services.InputFormatters;

using Lorronix.Player.Server.Communication;
using Lorronix.Player.Server.Middlewares;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.StaticFiles;

using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Swashbuckle.AspNetCore.SwaggerUI;

namespace Lorronix.Player.Server.Bootstrap;

/// <summary>
/// Provides base implementation of a networking player server.
/// </summary>
public abstract class PlayerServerBase :
    PlayerNetworkingServerBase
{
    /// <summary>
    /// Initializes a new instance of <see cref="PlayerServerBase"/>.
    /// </summary>
    /// <param name="configuration">Specifies the configuration.</param>
    /// <param name="environment">Specifies the environment.</param>
    /// <param name="environmentProvider">Specifies the environment provider.</param>
    /// <param name="hostEnvironment">Specifies the host environment.</param>
    /// <param name="loggerProviders">Specifies the logging providers.</param>
    /// <param name="serverServiceProviderAccessor">Specifies the server service provider accessor.</param>
    /// <exception cref="ArgumentException">The <paramref name="configuration"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="environment"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="hostEnvironment"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="loggerProviders"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="serverServiceProviderAccessor"/> is <see langword="null"/>.</exception>
    protected PlayerServerBase(IConfiguration configuration, IEnvironment environment, System.IEnvironmentProvider environmentProvider, IHostEnvironment hostEnvironment,
        IEnumerable<ILoggerProvider> loggerProviders, IServerServiceProviderAccessor serverServiceProviderAccessor) :
        base(configuration, environment, environmentProvider, hostEnvironment, loggerProviders, serverServiceProviderAccessor)
    {
    }

    /// <inheritdoc />
    protected override void ConfigureMvc(IMvcBuilder mvcBuilder)
    {
        base.ConfigureMvc(mvcBuilder);

        mvcBuilder.AddPlayerAdditionalControllers();
    }

    /// <inheritdoc />
    protected override void ConfigureMvcOptions(MvcOptions mvcOptions)
    {
        base.ConfigureMvcOptions(mvcOptions);

        mvcOptions.InputFormatters.Insert(0, new RawRequestBodyFormatter());
    }

    /// <inheritdoc />
    protected override void Configure(IApplicationBuilder applicationBuilder, IConfiguration configuration, IEndpointRouteBuilder endpointRouteBuilder, IHostEnvironment hostEnvironment,
        IServiceProvider serviceProvider)
    {
        base.Configure(applicationBuilder, configuration, endpointRouteBuilder, hostEnvironment, serviceProvider);

        if (hostEnvironment.IsDevelopment())
        {
            applicationBuilder.UseDeveloperExceptionPage();
        }

        ServerCommunicationOptions serverCommunicationOptions = serviceProvider.GetRequiredService<IOptions<ServerCommunicationOptions>>().Value;

        // Configures server static files.
        applicationBuilder.UseStaticFiles(new StaticFileOptions
        {
            ContentTypeProvider = serviceProvider.GetRequiredService<IContentTypeProvider>(),
            FileProvider = new PhysicalFileProvider(serverCommunicationOptions.StaticFilesPath)
        });

        // Configures routing and authorization.
        applicationBuilder.UseRouting();

        applicationBuilder.UseAuthentication();
        applicationBuilder.UseAuthorization();

        // Configures default web sockets.
        applicationBuilder.UseWebSockets();
        applicationBuilder.UseLocalCommunicationsWebSockets<PlayerLocalCommunicationWebSocketMiddleware>();

        // Enables API controllers.
        endpointRouteBuilder.MapControllers();

        // Configures communication hub.
        endpointRouteBuilder.MapHub<LorronixHub>(serverCommunicationOptions.Hub);

        // Configures the OpenAPI/Swagger services.
        if (hostEnvironment.IsDevelopment())
        {
            endpointRouteBuilder.MapOpenApi("/openapi/{documentName}.json");
            applicationBuilder.UseSwaggerUI(options => options.SwaggerEndpoint("/openapi/player_framework.json", "Player Server (Lorronix Framework)"));
        }
    }
}
