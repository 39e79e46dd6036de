/*
 * Creates the database schema on startup, only in the Development environment, by calling
 * EnsureCreatedAsync on a SessionsDbContext. In any other environment, and on stop, it does
 * nothing.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Lorronix.Sessions.Persistence;

namespace Lorronix.Sessions.Server.Persistence;

internal sealed class DataInitializationHostedService : IHostedService
{
   private readonly IHostEnvironment _hostEnvironment;
   private readonly IServiceProvider _serviceProvider;

   public DataInitializationHostedService(
      IHostEnvironment hostEnvironment,
      IServiceProvider serviceProvider
   )
   {
      _hostEnvironment = hostEnvironment;
      _serviceProvider = serviceProvider;
   }

   public async Task StartAsync(
      CancellationToken cancellationToken
   )
   {
      // The context is resolved from its own scope rather than the root provider; the scope and
      // context are disposed when StartAsync returns.
      await using var serviceProviderScope = _serviceProvider.CreateAsyncScope();
      await using var dbContext = serviceProviderScope.ServiceProvider.GetRequiredService<SessionsDbContext>();

      if (_hostEnvironment.IsDevelopment())
      {
         await dbContext.Database.EnsureCreatedAsync(cancellationToken);
      }
   }

   public Task StopAsync(
      CancellationToken cancellationToken
   )
      => Task.CompletedTask;
}
