/*
 * Contract for producing a machine identifier and stripping its program-path segment.
 */
namespace Lorronix.Library.Machine;

public interface IMachineDataProvider
{
    string? GetMachineId();
    string? RemoveProgramPathFromMachineId(string machineId);
}
