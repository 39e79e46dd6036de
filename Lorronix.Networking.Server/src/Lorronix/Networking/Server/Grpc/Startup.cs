/*
 * Sets up the gRPC server on top of the protocols library's Startup. It adds authentication chosen
 * by Authentication:UseIdentity, authorization, forwarded-header options and an optional URL path
 * base.
 */
using System.Diagnostics.CodeAnalysis;
using Networking.Protocols.Grpc.Server;
using AuthenticationOptions = Lorronix.Networking.Server.Configuration.AuthenticationOptions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Lorronix.Networking.Server.Grpc;

[SuppressMessage("Usage", "CA1001:Types that own disposable fields should be disposable",
    Justification = "Is disposed in BaseProgram class.")]
public class Startup : global::Networking.Protocols.Grpc.Server.Startup
{
    private readonly IConfiguration _configuration;

    public Startup(IConfiguration configuration, IHostEnvironment hostEnvironment) : base(hostEnvironment)
    {
        _configuration = configuration;
    }

    public override void ConfigureServices(IServiceCollection services)
    {
        base.ConfigureServices(services);

        // If the Authentication section is missing, the null-conditional yields null and `??
        // false` turns that into false. So a missing section, like UseIdentity=false, takes the
        // no-identity branch.
        var authOptions = _configuration.GetSection("Authentication").Get<AuthenticationOptions>();
        if (authOptions?.UseIdentity ?? false)
        {
            services.AddLorronixKeycloakAuthentication(_configuration, _hostEnvironment);
            services.AddLorronixKeycloakAdminClient(_configuration);
        }
        else
        {
            services.AddLorronixNoIdentityAuthentication();
        }

        services.AddAuthorization();

        services.Configure<ForwardedHeadersOptions>(options =>
        {
            options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto;
        });
    }

    protected override void ConfigureAuth(IApplicationBuilder app)
    {
        base.ConfigureAuth(app);

        // Authentication is added before authorization so that authorization can see the user that
        // authentication sets. The base auth setup runs first.
        app.UseAuthentication();
        app.UseAuthorization();
    }

    public override void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        // This runs ahead of base.Configure so that every middleware the base adds sees the path
        // without the prefix. For example, base /api turns /api/x into path /x.
        app.TryToAddUrlPathBase(_configuration);

        base.Configure(app, env);
    }
}
