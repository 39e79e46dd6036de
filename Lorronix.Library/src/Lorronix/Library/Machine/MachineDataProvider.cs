/*
 * Builds a Windows machine identifier from WMI hardware data: processor id, BIOS serial, base
 * board serial and the serial of the drive holding the system directory. Each value carries its
 * own tag and is appended in a fixed order. The entry assembly's directory follows under the $p$
 * tag and a closing $, so the same hardware gives a different id per install folder.
 * RemoveProgramPathFromMachineId strips that part again. A failed WMI property read is skipped,
 * and building throws InvalidOperationException when no hardware value was found.
 */
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;

namespace Lorronix.Library.Machine;

[ExcludeFromCodeCoverage]
internal sealed class MachineDataProvider : IMachineDataProvider
{
    /// <summary>
    /// Closes the whole id. RemoveProgramPathFromMachineId looks for it to find where the program
    /// path ends.
    /// </summary>
    private const char Separator = '$';
    private const string BaseBoardSerialNumberSeparator = "$m$";
    private const string BiosSerialNumberSeparator = "$b$";
    private const string DriveSerialNumberSeparator = "$d$";
    private const string ProcessorIdSeparator = "$c$";
    private const string ProgramPathSeparator = "$p$";
    private const string SerialNumber = nameof(SerialNumber);

    private static readonly char[] s_separator = { Separator };

    /// <summary>
    /// Null when there is no entry assembly.
    /// </summary>
    internal static string? GetProgramPath() => Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);

    /// <summary>
    /// Queries WMI on every call, so the id is rebuilt each time rather than cached.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public string GetMachineId() => BuildMachineId(GetProgramPath());

    public string? RemoveProgramPathFromMachineId(string machineId)
    {
        // Example: for "$c$ABC$p$C:\App$", startIndex is 6 and the search for $ starts at 9 and
        // finds 15. The slice "$p$C:\App" is removed, leaving "$c$ABC$".
        int startIndex = machineId.IndexOf(ProgramPathSeparator, StringComparison.Ordinal);
        int endIndex = machineId.IndexOf(Separator, startIndex + ProgramPathSeparator.Length);
        string programPathWithSeparator = machineId[startIndex..endIndex];
        return machineId.Replace(programPathWithSeparator, string.Empty, StringComparison.Ordinal);
    }

    [SupportedOSPlatform("windows")]
    private static string BuildMachineId(string? programPath)
    {
        StringBuilder stringBuilder = new();

        // It is important to place the CPU here first,
        // this will be consistent and under the same operating system
        // generate the same Id
        string? processorId = GetProcessorId();
        if (!string.IsNullOrEmpty(processorId))
            AddProcessorId(stringBuilder, processorId);

        string? biosSerialNumber = GetBiosSerialNumber();
        if (!string.IsNullOrEmpty(biosSerialNumber))
            AddBiosSerialNumber(stringBuilder, biosSerialNumber);

        string? baseBoardSerialNumber = GetBaseBoardSerialNumber();
        if (!string.IsNullOrEmpty(baseBoardSerialNumber))
            AddBaseBoardSerialNumber(stringBuilder, baseBoardSerialNumber);

        string? driveSerialNumber = GetDriveSerialNumber();
        if (!string.IsNullOrEmpty(driveSerialNumber))
            AddDriveSerialNumber(stringBuilder, driveSerialNumber);

        // Throws when no hardware value was appended. The check runs before the program path is
        // added, which would otherwise make the id look non-empty.
        if (stringBuilder.Length == 0 || stringBuilder.ToString().Split(s_separator, StringSplitOptions.RemoveEmptyEntries).Length < 1)
            throw new InvalidOperationException($"Invalid machine id: {stringBuilder}");

        // The path goes in only after the hardware check, and the trailing separator marks its end
        // for removal.
        AddProgramPath(stringBuilder, programPath);
        stringBuilder.Append(Separator);

        return stringBuilder.ToString();
    }

    private static void AddBaseBoardSerialNumber(StringBuilder stringBuilder, string baseBoardSerialNumber) =>
        stringBuilder.Append(BaseBoardSerialNumberSeparator).Append(baseBoardSerialNumber);

    private static void AddBiosSerialNumber(StringBuilder stringBuilder, string biosSerialNumber) =>
        stringBuilder.Append(BiosSerialNumberSeparator).Append(biosSerialNumber);

    private static void AddDriveSerialNumber(StringBuilder stringBuilder, string driveSerialNumber) =>
        stringBuilder.Append(DriveSerialNumberSeparator).Append(driveSerialNumber);

    private static void AddProcessorId(StringBuilder stringBuilder, string processorId) =>
        stringBuilder.Append(ProcessorIdSeparator).Append(processorId);

    internal static void AddProgramPath(StringBuilder stringBuilder, string? programPath) =>
        stringBuilder.Append(ProgramPathSeparator).Append(programPath);

    [SupportedOSPlatform("windows")]
    private static string? GetBaseBoardSerialNumber() => GetWmiIdentifier("Win32_BaseBoard", SerialNumber);

    [SupportedOSPlatform("windows")]
    private static string? GetBiosSerialNumber() => GetWmiIdentifier("Win32_BIOS", SerialNumber);

    [SupportedOSPlatform("windows")]
    private static string? GetDriveSerialNumber()
    {
        string? serialNumber = default;
        // Example: a system root of "C:\" becomes "C:", the form used by the Win32_LogicalDisk
        // DeviceID.
        string? driveLetter = Path.GetPathRoot(Environment.SystemDirectory)?.Replace("\\", string.Empty, StringComparison.Ordinal);
        using ManagementObjectSearcher drives = new($"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{driveLetter}'}} WHERE AssocClass = Win32_LogicalDiskToPartition");
        // Walks from the logical disk to its partitions and then to the physical drives. When
        // several match, the last drive read supplies the serial. A null serial becomes empty,
        // which BuildMachineId then skips.
        foreach (ManagementBaseObject drive in drives.Get())
        {
            using ManagementObjectSearcher diskPartition = new($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{drive["DeviceID"]}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition");
            foreach (ManagementBaseObject obj in diskPartition.Get())
                serialNumber = obj[SerialNumber] == null ? string.Empty : obj[SerialNumber].ToString();
        }
        return serialNumber;
    }

    /// <summary>
    /// UniqueId is tried first, and ProcessorId only when UniqueId is null or empty.
    /// </summary>
    [SupportedOSPlatform("windows")]
    private static string? GetProcessorId() => GetFirstWmiIdentifier("Win32_Processor", "UniqueId", "ProcessorId");

    [SupportedOSPlatform("windows")]
    private static string? GetWmiIdentifier(string wmiClass, string wmiProperty)
    {
        using ManagementClass management = new(wmiClass);
        foreach (ManagementBaseObject management1 in management.GetInstances())
        {
            try
            {
                object wmiPropertyValue = management1.GetPropertyValue(wmiProperty);
                // The first instance with a non-null value wins, trimmed; later instances are
                // ignored.
                if (wmiPropertyValue != null) return wmiPropertyValue.ToString()?.Trim();
            }
            catch { /* This should never crash the machine name generating process. */ }
        }

        return default;
    }

    [SupportedOSPlatform("windows")]
    private static string? GetFirstWmiIdentifier(string wmiClass, params string[] wmiProperties)
    {
        foreach (string wmiProperty in wmiProperties)
        {
            string? wmi = GetWmiIdentifier(wmiClass, wmiProperty);
            if (!string.IsNullOrEmpty(wmi)) return wmi;
        }

        return default;
    }
}
