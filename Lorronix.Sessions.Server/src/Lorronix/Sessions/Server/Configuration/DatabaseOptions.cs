/*
 * Holds the database provider, SQLite or PostgreSql, and its connection string, both marked
 * required for validation.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Sessions.Server.Configuration;

public class DatabaseOptions
{
    [Required]
    public ProviderType Provider { get; set; }

    [Required]
    public string? ConnectionString { get; set; }
    
    public enum ProviderType
    {
        SQLite,
        PostgreSql
    }
}
