/*
 * Extends the shared application options with one required flag that turns hardware acceleration
 * on or off.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;
using Lorronix.Applications.Application;

namespace Lorronix.Monitor.Library.Configuration;

[ExcludeFromCodeCoverage]
public class MonitorOptions : BaseApplicationOptions
{
  [Required]
  public bool EnableHardwareAcceleration { get; set; }
}
