/*
 * Sets up the player server's services: JWT bearer authentication that can take the token from the
 * query string on hub requests, server communication options bound from configuration and adjusted
 * after binding, an OpenAPI document with fixed info and a bearer transformer, and networking host
 * settings whose localhost URLs are rewritten to the device's local address. Post-configure steps
 * run after configuration binding, when an options value is first built. The authentication setup
 * resolves TokenConfiguration and ServerCommunicationOptions, so both must be registered before
 * the bearer options are first used.
 */
using System.Diagnostics;
using System.Text;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi;
using Lorronix.Applications.Discovery;
using Lorronix.Applications.Server.Configuration;
using Lorronix.Applications.Server.Tokens;
using Lorronix.Library.Services.OpenApi;
using Lorronix.Player.Server.Authentication;
using Lorronix.Sessions.Server.Configuration;
using FileOptions = Lorronix.Library.File.Files.FileOptions;
using TokenConfiguration = Lorronix.Applications.Server.Tokens.TokenConfiguration;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// 服务注册场景的可组合外观。
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// 注册玩家服务端的 JWT Bearer 认证处理器与 SignalR 访问令牌回退逻辑。
    /// </summary>
    /// <param name="services">服务注册集合。</param>
    public static void AddPlayerServerAuthentication(this IServiceCollection services)
    {
        // Both default schemes point at "Bearer", served by PlayerJwtBearerHandler; no options
        // delegate is passed here because the named configurator below fills them in.
        _ = services.AddAuthentication(static options =>
        {
            options.DefaultAuthenticateScheme = "Bearer";
            options.DefaultChallengeScheme = "Bearer";
        }).AddScheme<JwtBearerOptions, PlayerJwtBearerHandler>("Bearer", null);

        // The configurator is created from the provider, so token and communication settings are
        // resolved once; its name must equal the scheme name "Bearer" or the options would not
        // reach the handler.
        services.AddSingleton<IConfigureOptions<JwtBearerOptions>>(static serviceProvider =>
        {
            var tokenConfiguration = serviceProvider.GetRequiredService<IOptions<TokenConfiguration>>().Value;
            var serverCommunicationOptions = serviceProvider.GetRequiredService<IOptions<ServerCommunicationOptions>>().Value;
            return new ConfigureNamedOptions<JwtBearerOptions>("Bearer", options =>
            {
                // Tokens without an expiry are rejected, and with ClockSkew zero a token fails as
                // soon as its expiry is not strictly later than now; the key is the UTF-8 bytes of
                // the configured secret.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    LifetimeValidator = static (_, expires, _, _) => expires is not null && expires.Value > DateTime.UtcNow,
                    ValidIssuer = tokenConfiguration.Issuer,
                    ValidAudience = tokenConfiguration.Audience,
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(tokenConfiguration.SecretKey)),
                    ClockSkew = TimeSpan.Zero,
                };
                options.Events = new JwtBearerEvents
                {
                    OnChallenge = static _ => Task.CompletedTask,
                    OnMessageReceived = context =>
                    {
                        // Browser WebSocket and SignalR connections cannot send an Authorization
                        // header, so the token may arrive as the access_token query value.
                        var accessToken = context.Request.Query["access_token"];
                        var path = context.HttpContext.Request.Path;

                        // The segment match is ordinal and case-sensitive: with Hub "/hub",
                        // "/hub/negotiate?access_token=abc" yields "abc", while
                        // "/api/x?access_token=abc" or "/Hub/x" is ignored.
                        if (!string.IsNullOrEmpty(accessToken) && path.StartsWithSegments(serverCommunicationOptions.Hub, StringComparison.Ordinal))
                        {
                            // Setting context.Token makes the handler validate this value instead
                            // of reading the Authorization header.
                            context.Token = accessToken;
                        }

                        return Task.CompletedTask;
                    },
                };
            });
        });
    }

    /// <summary>
    /// 注册玩家服务端通信配置描述与选项验证逻辑。
    /// </summary>
    /// <param name="services">服务注册集合。</param>
    /// <param name="configuration">应用程序配置。</param>
    public static void AddPlayerServerCommunicationConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        _ = services.Configure<ServerCommunicationOptions>(configuration.GetSection("Communication").GetSection("Server"));
        _ = services.AddSingleton<IValidateOptions<ServerCommunicationOptions>, ValidateServerCommunicationOptions>();
        // Validation runs at host start, so invalid communication settings stop startup instead of
        // failing on first use.
        _ = services.AddOptionsWithValidateOnStart<ServerCommunicationOptions, ValidateServerCommunicationOptions>();
        // StaticFilesPath always takes FileOptions.ApplicationDataPath, overriding any value bound
        // from configuration.
        services.AddSingleton<IPostConfigureOptions<ServerCommunicationOptions>>(static serviceProvider =>
        {
            var fileOptionsAccessor = serviceProvider.GetRequiredService<IOptions<FileOptions>>();
            return new PostConfigureOptions<ServerCommunicationOptions>(Options.Options.DefaultName, options =>
            {
                options.StaticFilesPath = fileOptionsAccessor.Value.ApplicationDataPath;
            });
        });
        _ = services.PostConfigure<ServerCommunicationOptions>(options =>
        {
            // The count includes this process, so subtracting one gives the number of other
            // instances with the same name: base port 5000 with two others running gives 5002.
            var portInc = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length - 1;
            // A null port stays null, since default here is the nullable type's default.
            options.Port = options.Port is null ? default : options.Port + portInc;
        });
    }

    /// <summary>
    /// 注册 Lorronix 服务端 OpenAPI 文档与文档转换器。
    /// </summary>
    /// <param name="services">服务注册集合。</param>
    public static void AddLorronixOpenApiDocuments(this IServiceCollection services) => services.AddOpenApi("player_framework", static options =>
    {
        // The info block is replaced outright, and a missing server list becomes empty so later
        // consumers need not handle null.
        _ = options.AddDocumentTransformer(static (document, _, _) =>
        {
            document.Info = new OpenApiInfo
            {
                Title = "Lorronix Single Player (Lorronix Framework) API",
                Version = "v1",
                Description = "API for Lorronix Single Player.",
                Contact = new OpenApiContact { Name = "Lorronix" },
            };
            document.Servers ??= [];
            return Task.CompletedTask;
        }).AddDocumentTransformer<BearerSecuritySchemeTransformer>();
    });

    /// <summary>
    /// 注册玩家服务端主机运行拓扑配置并动态补齐局域网地址。
    /// </summary>
    /// <param name="services">服务注册集合。</param>
    /// <param name="configuration">应用程序配置。</param>
    public static void AddPlayerNetworkingHostConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // 注册网络主机配置
        services.AddNetworkingHostConfiguration(configuration.GetSection("Session"));

        services.AddSingleton<IPostConfigureOptions<NetworkingHostConfiguration>>(static serviceProvider =>
        {
            var deviceIpAddressService = serviceProvider.GetRequiredService<IDeviceIpAddressService>();
            // The local address is read once, when the post-configurator is built, not each time
            // the options are rebuilt.
            var localIpAddress = deviceIpAddressService.GetLocalIpAddress();
            return new PostConfigureOptions<NetworkingHostConfiguration>(Options.Options.DefaultName, options =>
            {
                // With no local address found the URLs keep "localhost".
                if (!string.IsNullOrEmpty(localIpAddress))
                {
                    foreach (var version in options.Versions)
                    {
                        foreach (var server in version.Servers)
                        {
                            server.Urls = [.. server.Urls.Select(u => new Uri(u.OriginalString.Replace("localhost", localIpAddress, StringComparison.Ordinal)))];
                        }
                    }
                }
            });
        });
    }
}
