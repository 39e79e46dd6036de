/*
 * Contract for checking whether a named identity attribute exists and reading it converted to a
 * requested type.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity;

public interface IIdentityAttributeProvider
{
    bool HasAttribute(string name);

    T? GetAttribute<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)] T>(string name)
        where T : IConvertible;
}
