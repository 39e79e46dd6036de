// Stand-in for Rssdp (not served): reads the start line and headers of an SSDP (HTTP over UDP) message.
namespace Rssdp.Infrastructure;

internal sealed class SsdpMessage
{
    public required string StartLine { get; init; }

    public required Dictionary<string, string> Headers { get; init; }

    public string? this[string header] => Headers.GetValueOrDefault(header);

    public static SsdpMessage Parse(string text)
    {
        var lines = text.Split("\r\n");
        Dictionary<string, string> headers = new(StringComparer.OrdinalIgnoreCase);
        foreach (var line in lines.Skip(1))
        {
            var separator = line.IndexOf(':');
            if (separator > 0)
            {
                headers[line[..separator].Trim()] = line[(separator + 1)..].Trim();
            }
        }

        return new SsdpMessage { StartLine = lines[0].Trim(), Headers = headers };
    }
}
