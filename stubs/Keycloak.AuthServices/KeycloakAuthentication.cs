// Stand-in for Keycloak.AuthServices.Authentication/.Common (not served): bearer-token validation
// for a Keycloak realm, done by ASP.NET's JwtBearer handler. The authority is
// "{auth-server-url}/realms/{realm}" from the configuration section (Keycloak's adapter keys).
using Keycloak.AuthServices.Authentication;
using Keycloak.AuthServices.Common;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Keycloak.AuthServices.Authentication
{
    public class KeycloakAuthenticationOptions
    {
        [ConfigurationKeyName("realm")]
        public string Realm { get; set; } = string.Empty;

        [ConfigurationKeyName("auth-server-url")]
        public string AuthServerUrl { get; set; } = string.Empty;

        /// <summary>The client id; tokens must name it as audience when VerifyTokenAudience is set.</summary>
        [ConfigurationKeyName("resource")]
        public string Resource { get; set; } = string.Empty;

        /// <summary>"none" allows the realm's metadata over plain http.</summary>
        [ConfigurationKeyName("ssl-required")]
        public string SslRequired { get; set; } = "external";

        [ConfigurationKeyName("verify-token-audience")]
        public bool VerifyTokenAudience { get; set; }

        public string Authority => $"{AuthServerUrl.TrimEnd('/')}/realms/{Realm}";
    }

    public static class KeycloakAuthenticationServiceCollectionExtensions
    {
        public static AuthenticationBuilder AddKeycloakWebApiAuthentication(this IServiceCollection services,
            IConfiguration configuration, Action<JwtBearerOptions>? configureJwtBearerOptions = null,
            string configSectionName = "Keycloak", string jwtBearerScheme = JwtBearerDefaults.AuthenticationScheme)
        {
            return services.AddKeycloakWebApiAuthentication(
                (options, _) => configuration.BindKeycloakOptions(options, configSectionName),
                (options, _) => configureJwtBearerOptions?.Invoke(options),
                jwtBearerScheme);
        }

        public static AuthenticationBuilder AddKeycloakWebApiAuthentication(this IServiceCollection services,
            Action<KeycloakAuthenticationOptions, IServiceProvider> configureKeycloakOptions,
            Action<JwtBearerOptions, IServiceProvider> configureJwtBearerOptions,
            string jwtBearerScheme = JwtBearerDefaults.AuthenticationScheme)
        {
            services.AddOptions<JwtBearerOptions>(jwtBearerScheme).Configure<IServiceProvider>((options, provider) =>
            {
                var keycloakOptions = new KeycloakAuthenticationOptions();
                configureKeycloakOptions(keycloakOptions, provider);

                options.Authority = keycloakOptions.Authority;
                options.Audience = keycloakOptions.Resource;
                options.RequireHttpsMetadata = !string.Equals(keycloakOptions.SslRequired, "none", StringComparison.OrdinalIgnoreCase);
                options.TokenValidationParameters.ValidateAudience = keycloakOptions.VerifyTokenAudience;
                configureJwtBearerOptions(options, provider);
            });

            return services.AddAuthentication(jwtBearerScheme).AddJwtBearer(jwtBearerScheme, _ => { });
        }
    }
}

namespace Keycloak.AuthServices.Common
{
    public static class KeycloakConfigurationExtensions
    {
        public static void BindKeycloakOptions<TOptions>(this IConfiguration configuration, TOptions options, string configSectionName)
        {
            configuration.GetSection(configSectionName).Bind(options);
        }
    }
}
