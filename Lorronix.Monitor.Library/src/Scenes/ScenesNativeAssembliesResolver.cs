using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorronix.Library.File.Files;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Monitor.Library.Communication;

namespace Lorronix.Monitor.Library.Scenes;

/// <summary>
/// Internal class to resolve native assemblies for the player's scene.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="ScenesNativeAssembliesResolver"/> class.
/// </remarks>
/// <param name="fileService">The file service interface.</param>
/// <param name="fileSystem">The file system interface.</param>
/// <param name="loggerFactory">The logger factory interface.</param>
/// <param name="serviceProvider">The service provider.</param>
/// <exception cref="ArgumentNullException">Some parameter is <see langword="null"/>.</exception>
internal sealed class ScenesNativeAssembliesResolver(
	IFileService fileService, IFileSystem fileSystem, ILoggerFactory loggerFactory,
	IServiceProvider serviceProvider) : BaseScenesNativeAssembliesResolver(
	fileService, fileSystem, loggerFactory.CreateLogger<BaseScenesNativeAssembliesResolver>())
{
	/// <inheritdoc />
	protected override async Task<bool> GetFile(Stream destination, CancellationToken cancellationToken)
	{
		try
		{
			// GetRequiredService throws if the client is not registered, and that exception is not
			// caught here.
			var roomScenesClient = serviceProvider.GetRequiredService<IRoomPlayerScenesClient>();
			// The response is disposed only after its stream has been copied.
			using var fileResponse = await roomScenesClient.GetNativeAssembliesAsync(cancellationToken);
			await fileResponse.Stream.CopyToAsync(destination, cancellationToken);
			// Rewind so the caller reads the bundle from its start; this requires a seekable
			// destination.
			destination.Position = 0L;
			return true;
		}
		catch (ApiException exception)
		{
			// Only ApiException becomes a false result; cancellation and other errors still
			// propagate.
			logger.LogError(exception, "Request failed: [Status -> {StatusCode}] [Reason -> {Response}]",
				exception.StatusCode, exception.Response);
			return false;
		}
	}
}
