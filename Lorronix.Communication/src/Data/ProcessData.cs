namespace Lorronix.Communication.Data;

/// <summary>A process to launch, close or kill, and the parameters the launch passes on.</summary>
public class ProcessData
{
    public string Name { get; set; } = string.Empty;

    public IDictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>(StringComparer.Ordinal);
}
