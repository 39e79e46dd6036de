/*
 * Update settings: an on/off flag, plus a required base URL and info endpoint.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.Updates;

public class ApplicationUpdatesConfiguration
{
    public bool Enabled { get; set; }
    
    [Required]
    public Uri? Url { get; set; }
    
    [Required]
    public string? InfoEndpoint { get; set; }
}
