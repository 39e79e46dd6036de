namespace System.Runtime.CompilerServices;

/// <summary>
/// Indicates which version of C# ref safety rules was used when compiling the annotated module.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class RefSafetyRulesAttribute : Attribute
{
    /// <summary>
    /// Read-only, fixed when the module is compiled.
    /// </summary>
    public readonly int Version;

    /// <summary>
    /// The version comes only from this argument.
    /// </summary>
    public RefSafetyRulesAttribute(int version)
    {
        Version = version;
    }
}
