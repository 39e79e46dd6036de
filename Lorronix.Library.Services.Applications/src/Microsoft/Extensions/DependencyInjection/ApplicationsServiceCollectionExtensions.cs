/*
 * Registers the internal validation service as a singleton; its file, metadata-reader, file-system
 * and logger dependencies must be registered separately.
 */
namespace Microsoft.Extensions.DependencyInjection
{
    using Lorronix.Library.Services.Applications.Validation;

    public static class ApplicationsServiceCollectionExtensions
    {
        public static void AddApplicationsValidation(this IServiceCollection services)
        {
            services.AddSingleton<IApplicationsValidationService, ApplicationsValidationService>();
        }
    }
}
