using Microsoft.Extensions.Hosting;

namespace Microsoft.Extensions.Configuration
{
    // I couldn't seem to find a better place for this, so for now it is in the Microsoft namespace
    // https://github.com/aspnet/Announcements/blob/main/BreakingChanges/00002_NamespaceExtensions.md
    // See also: https://github.com/dotnet/designs/blob/main/accepted/2019/framework-extensions.md

    public static class ConfigurationBuilderExtensions
    {
        /// <summary>
        /// Adds two optional brand files after whatever sources are already registered, so they
        /// override those sources. Missing files are skipped. The order of the two calls decides
        /// which file wins.
        /// </summary>
        public static void AddJsonFilesForApplicationBrand(this IConfigurationBuilder configurationBuilder, IHostEnvironment hostEnvironment, Lorronix.Applications.Brand.IApplicationBrandProvider playerBrandProvider)
        {
            // For example, brand "X" in environment "Production" gives appsettings.X.json, then
            // appsettings.Production.X.json, and values in the second file win.
            var brand = playerBrandProvider.GetBrand();

            // Add optional configuration options depending on branding
            configurationBuilder.AddJsonFile($"appsettings.{brand}.json", true);

            // Branding takes precedence over Environment settings, so that the right branded version of Environment file is included
            configurationBuilder.AddJsonFile($"appsettings.{hostEnvironment.EnvironmentName}.{brand}.json", true);
        }
    }
}
