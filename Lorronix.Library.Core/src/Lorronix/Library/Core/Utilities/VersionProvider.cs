/*
 * Returns the entry assembly's version, or this assembly's version when there is no entry
 * assembly.
 */
using System.Reflection;

namespace Lorronix.Library.Core.Utilities;

public class VersionProvider : IVersionProvider
{
    public Version GetVersion() => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version!;
}
