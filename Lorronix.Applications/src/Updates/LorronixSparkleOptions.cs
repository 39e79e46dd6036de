/*
 * Options for NetSparkle updates: the app cast file name, public key, security mode and installer
 * arguments are required, while the downloads path and the internal reference assembly are
 * optional.
 */
using System.ComponentModel.DataAnnotations;
using NetSparkleUpdater.Enums;
using SecurityMode = NetSparkleUpdater.Enums.SecurityMode;

namespace Lorronix.Applications.Updates;

public class LorronixSparkleOptions
{
    internal string? ReferenceAssembly { get; set; }

    [Required]
    public string AppCastFileName { get; set; } = null!;

    [Required]
    public string PublicKey { get; set; } = null!;

    [Required]
    public SecurityMode SecurityMode { get; set; }

    public string? DownloadsPath { get; set; }

    [Required]
    public string InstallerArguments { get; set; } = null!;
}
