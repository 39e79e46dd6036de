/*
 * Registers the content-application services for dependency injection. One method wires metadata
 * serialization, encryption, and the local file-check and metadata-read services. A second adds
 * the encryption key provider, and a third wires the remote applications provider, its options and
 * the HTTP-based clients. Both clients draw their HttpClient from the named "ContentHttpClient",
 * which the private helper sets up with the base URL, bearer token and default headers taken from
 * options. Backend and content options are both bound from the same "Content" configuration
 * section and validated when the host starts.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Lorronix.Library.Core.Extensions;
using System.IO.Abstractions;
using Lorronix.Content.Applications.Services;
using Lorronix.Content.Encryption;
using Lorronix.Content.Encryption.Applications;
using Lorronix.Library.Applications;
using Lorronix.Metadata.Applications;
using Clients = Lorronix.Content.Applications.Clients;
using Library = Lorronix.Library;

namespace Microsoft.Extensions.DependencyInjection;

public static class ContentApplicationsServiceCollectionExtensions
	{
		public static void AddContentApplications(this IServiceCollection services) 
		{

			services.AddMetadataSerialization();
			services.AddApplicationsMetadata();
			services.AddContentEncryption();
			services.AddApplicationsContentEncryption();
			// TryAdd keeps any file system or service registered earlier, so a host or test can
			// register its own before calling this.
			services.TryAddSingleton<IFileSystem, FileSystem>();
			services.TryAddSingleton<IApplicationFileCheckerService, ApplicationFileCheckerService>();
			services.TryAddSingleton<IApplicationMetadataProvider, ApplicationMetadataProvider>();
		}

		public static void AddApplicationsEncryptionKeyProvider(this IServiceCollection services)
		{
			services.AddSingleton<IApplicationsEncryptionKeyProvider, ApplicationsEncryptionKeyProvider>();
		}
		public static void AddApplicationsProvider(this IServiceCollection services, IConfiguration configuration)
		{
			services.Configure<ApplicationsProviderBackendOptions>(configuration.GetSection("Content"));
			services.AddSingleton<IValidateOptions<ApplicationsProviderBackendOptions>, ValidateApplicationsProviderBackendOptions>();
			services.AddOptionsWithValidateOnStart<ApplicationsProviderBackendOptions, ValidateApplicationsProviderBackendOptions>();

			// Configure actions run in registration order, so this runs after the section binding
			// and Platform ends up as Player whatever the "Content" section holds.
			services.Configure<ApplicationsProviderBackendOptions>(o =>
			{
				o.Platform = ApplicationMetadata.PlatformType.Player;
			});

			services.AddSingleton<IApplicationsProvider, ApplicationsProvider>();
			services.AddSingleton<IApplicationsProviderBackend, ApplicationsProviderBackend>();

			// Transient: each resolution builds a new client over a new HttpClient taken from the
			// factory.
			services.AddTransient<Clients.IApplicationsClient>(serviceProvider =>
			{
				var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
				// The shared serializer options are copied before the enum converter is added, so
				// the converter reaches this client only and the registered options stay
				// unchanged.
				var serializerOptions = new System.Text.Json.JsonSerializerOptions(serviceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptions<System.Text.Json.JsonSerializerOptions>>().Value);
				serializerOptions.Converters.Add(new Lorronix.Library.Serialization.Json.JsonEnumMemberStringEnumConverter());
				return new Clients.ApplicationsClient(httpClientFactory.CreateClient("ContentHttpClient"), serializerOptions)
				{
					ReadResponseAsString = true,
				};
			});

			services.AddTransient<Clients.IApplicationFilesClient>(serviceProvider =>
			{
				var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
				var serializerOptions = serviceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptions<System.Text.Json.JsonSerializerOptions>>().Value;
				return new Clients.ApplicationFilesClient(httpClientFactory.CreateClient("ContentHttpClient"), serializerOptions)
				{
					ReadResponseAsString = true,
				};
			});

			services.Configure<ContentOptions>(configuration.GetSection("Content"));
			services.AddSingleton<IValidateOptions<ContentOptions>, ValidateContentOptions>();
			services.AddOptionsWithValidateOnStart<ContentOptions, ValidateContentOptions>();
			services.AddContentHttpClient();
		}

		private static void AddContentHttpClient(this IServiceCollection services)
		{
			// The factory applies this setup when it creates the client; the bearer header is set
			// only when the access token is non-empty, otherwise requests go out without
			// Authorization.
			services.AddHttpClient("ContentHttpClient", (serviceProvider, httpClient) =>
			{
				var contentOptions = serviceProvider.GetRequiredService<IOptions<ContentOptions>>();
				httpClient.BaseAddress = contentOptions.Value.Url;

				var identityContext = serviceProvider.GetRequiredService<IOptions<Library.Identity.IdentityContext>>().Value;
				if (!string.IsNullOrEmpty(identityContext.AccessToken))
				{
					httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", identityContext.AccessToken);
				}
				httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider);
				httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
			}).ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) =>
			{
				messageHandler.AddDefaultHttpMessageHandlerConfiguration("ContentHttpClient", serviceProvider);
			});
		}
	}
