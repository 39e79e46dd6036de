/*
 * Reports whether debug credentials are configured: true only when both Debug:UserName and
 * Debug:Password hold non-empty strings.
 */
namespace Microsoft.Extensions.Configuration;

public static class ConfigurationExtensions
{
    public static bool IsDebugEnabled(this IConfiguration configuration)
    {
        return !string.IsNullOrEmpty(configuration.GetSection("Debug:UserName").Get<string>())
            && !string.IsNullOrEmpty(configuration.GetSection("Debug:Password").Get<string>());
    }
}
