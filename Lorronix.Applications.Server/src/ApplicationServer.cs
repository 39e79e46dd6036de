/*
 * Wraps an ASP.NET Core WebApplication in a build, start, stop and dispose lifecycle. Build
 * creates the application once from the command-line arguments and a single URL. It runs the
 * configuration hooks in a fixed order (app configuration, logging, services) before the builder
 * is built, then calls Configure to publish the service provider and set up the request pipeline.
 * Start, Stop and DisposeAsync act on the built application and do nothing if Build has not run.
 * Subclasses change behavior by overriding the virtual hooks.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Lorronix.Library.Core.Environments;

namespace Lorronix.Applications.Server;

public abstract partial class ApplicationServer : IServer
{
    /// <summary>
    /// Null until Build runs; once set, later Build calls keep this instance.
    /// </summary>
    private WebApplication? _webApplication;
    private readonly IConfiguration _configuration;
    private readonly Library.Core.Environments.IEnvironment _environment;
    private readonly IEnvironmentProvider _environmentProvider;
    private readonly IHostEnvironment _hostEnvironment;
    private readonly IEnumerable<ILoggerProvider> _loggerProviders;
    private readonly IServerServiceProviderAccessor _serverServiceProviderAccessor;

    public ServerStatus Status { get; set; }

    protected ApplicationServer(IConfiguration configuration,
        Library.Core.Environments.IEnvironment environment,
        IEnvironmentProvider environmentProvider,
        IHostEnvironment hostEnvironment,
        IEnumerable<ILoggerProvider> loggerProviders,
        IServerServiceProviderAccessor serverServiceProviderAccessor)
    {
        _configuration = configuration;
        _environment = environment;
        _environmentProvider = environmentProvider;
        _hostEnvironment = hostEnvironment;
        _loggerProviders = loggerProviders;

        _serverServiceProviderAccessor = serverServiceProviderAccessor;
    }
    
    public void Build(string url)
    {
        // Makes Build run at most once per instance, so a different URL passed to a later call is
        // ignored.
        if (_webApplication != null)
        {
            return;
        }

        _webApplication = InternalBuild(_environmentProvider.GetCommandLineArgs(), url);
        
        // WebApplication implements IApplicationBuilder and IEndpointRouteBuilder, so the same
        // object is passed as the pipeline, the route builder and the service source.
        Configure(_webApplication, _webApplication.Configuration, _webApplication, _webApplication.Environment, _webApplication.Services);
    }
    
    public async Task Start(CancellationToken cancellationToken)
    {
        if (_webApplication != null)
        {
            await _webApplication.StartAsync(cancellationToken);
        }
    }

    public async Task Stop(CancellationToken cancellationToken)
    {
        if (_webApplication != null)
        {
            await _webApplication.StopAsync(cancellationToken);
        }
    }

    public async ValueTask DisposeAsync()
    {
        if (_webApplication != null)
        {
            await _webApplication.DisposeAsync();
        }

        GC.SuppressFinalize(this);
    }
    

    private WebApplicationBuilder CreateAndConfigureBuilder(string[] args, params string[] urls)
    {
        // The content root comes from the library environment's root path, while the web root
        // comes from the host environment's content root.
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions()
            {
                Args = args,
                EnvironmentName = _hostEnvironment.EnvironmentName,
                ContentRootPath = _environment.RootPath,
                WebRootPath = _hostEnvironment.ContentRootPath
            }
        );

        // Configuration is set up first so the logging and services steps read the merged values.
        ConfigureAppConfiguration(builder.Configuration, builder.Environment);
        ConfigureLogging(builder.Configuration, builder.Environment, builder.Logging);
        ConfigureServices(builder.Configuration, builder.Environment, builder.Services);

        // Sets the listen addresses; Build always passes exactly one.
        builder.WebHost
            .UseUrls(urls);
        
        return builder;
    }

    private WebApplication InternalBuild(string[] args, params string[] urls)
    {
        var builder = CreateAndConfigureBuilder(args, urls);
        
        return builder.Build();
    }

    protected virtual void ConfigureAppConfiguration(IConfigurationBuilder configurationBuilder, IHostEnvironment hostEnvironment)
    {
        // Adds the injected configuration after the sources CreateBuilder already registered, so
        // its keys take precedence when both define the same key.
        configurationBuilder.AddConfiguration(_configuration);
    }

    
    protected virtual void ConfigureMvc(IMvcBuilder mvcBuilder)
    {
        // Case-insensitive matching lets a JSON body with "machineName" or "MachineName" bind to
        // the same property.
        mvcBuilder.AddJsonOptions(options =>
        {
            options.JsonSerializerOptions.PropertyNameCaseInsensitive = true;
        });
    }

    protected virtual void ConfigureMvcOptions(MvcOptions mvcOptions)
    {
    }

    protected virtual void Configure(IApplicationBuilder applicationBuilder, IConfiguration configuration,
        IEndpointRouteBuilder endpointRouteBuilder, IHostEnvironment hostEnvironment, IServiceProvider serviceProvider)
    {
        // Publishes the built container through the shared accessor before the pipeline is set up;
        // the null-forgiving operator relies on Build assigning _webApplication before it calls
        // Configure.
        _serverServiceProviderAccessor.ServiceProvider = _webApplication!.Services;

        // Configure the HTTP request pipeline.
        applicationBuilder.UseExceptionHandler();
        // Placed after the exception handler so errors thrown while matching or running endpoints
        // reach that handler.
        applicationBuilder.UseRouting();
        applicationBuilder.UseStatusCodePages();

        // Health check endpoint
        endpointRouteBuilder.MapHealthChecks("/health");
        // Maps the attribute-routed controller actions as endpoints alongside the health check.
        endpointRouteBuilder.MapControllers();
    }
}
