/*
 * EF Core context over sessions, applications, scenes and audit logs, derived from Audit.NET's
 * AuditDbContext. Model building picks the Data column type for the active provider and links
 * Session to Application and Scene.
 */
using System.Diagnostics.CodeAnalysis;

using Audit.EntityFramework;

using Microsoft.EntityFrameworkCore;

using Lorronix.Sessions.Persistence.Model;

namespace Lorronix.Sessions.Persistence;

public sealed class SessionsDbContext(
  DbContextOptions<SessionsDbContext> options
) : AuditDbContext(options)
{
  public DbSet<Application> Applications =>
    Set<Application>();

  public DbSet<AuditLog> AuditLogs =>
    Set<AuditLog>();

  public DbSet<Scene> Scenes =>
    Set<Scene>();

  public DbSet<Session> Sessions =>
    Set<Session>();

  protected override void OnModelCreating(
    ModelBuilder modelBuilder
  )
  {
    base.OnModelCreating(modelBuilder);

    // Sqlite stores Data as TEXT, PostgreSQL as jsonb, and Pomelo MySQL as json; any other
    // provider throws NotSupportedException while the model is built.
    modelBuilder.Entity<AuditLog>(auditLog =>
      auditLog.Property(c => c.Data).HasColumnType(
        Database.ProviderName switch
        {
          "Microsoft.EntityFrameworkCore.Sqlite" => "TEXT",
          "Npgsql.EntityFrameworkCore.PostgreSQL" => "jsonb",
          "Pomelo.EntityFrameworkCore.MySql" => "json",
          _ => throw new NotSupportedException(
            $"Provider not handled: {Database.ProviderName}"
          ),
        }
      )
    ).Entity<Session>(session =>
    {
      // These relationships have no navigation properties: one Application per Session, and many
      // Scenes per Session.
      session.HasOne<Application>().WithOne();
      session.HasMany<Scene>().WithOne();
    });
  }
}
