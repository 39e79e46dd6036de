// Stand-in for the WebDav.Client package (not served): request parameters and responses of the
// WebDAV calls that the content library makes.
using System.Xml.Linq;

namespace WebDav;

public enum PropfindRequestType
{
    AllProperties,
    NamedProperties
}

public class PropfindParameters
{
    public IReadOnlyCollection<KeyValuePair<string, string>> Headers { get; set; } = [];
    public PropfindRequestType RequestType { get; set; }
    public IReadOnlyCollection<XName> CustomProperties { get; set; } = [];
    public CancellationToken CancellationToken { get; set; }
}

public class ProppatchParameters
{
    public IDictionary<XName, string> PropertiesToSet { get; set; } = new Dictionary<XName, string>();
    public IReadOnlyCollection<XName> PropertiesToRemove { get; set; } = [];
    public CancellationToken CancellationToken { get; set; }
}

public class GetFileParameters
{
    public CancellationToken CancellationToken { get; set; }
}

public class PutFileParameters
{
    public CancellationToken CancellationToken { get; set; }
}

public class MkColParameters
{
    public CancellationToken CancellationToken { get; set; }
}

public class DeleteParameters
{
    public CancellationToken CancellationToken { get; set; }
}

public class WebDavResponse(int statusCode, string? description)
{
    public int StatusCode { get; } = statusCode;
    public string Description { get; } = description ?? string.Empty;
    public bool IsSuccessful => StatusCode is >= 200 and <= 299;

    public override string ToString() => $"WebDAV response - StatusCode: {StatusCode}, Description: {Description}";
}

public class ProppatchResponse(int statusCode, string? description) : WebDavResponse(statusCode, description);

public class PropfindResponse(int statusCode, string? description, IReadOnlyCollection<WebDavResource> resources)
    : WebDavResponse(statusCode, description)
{
    public IReadOnlyCollection<WebDavResource> Resources { get; } = resources;
}

public sealed class WebDavStreamResponse(HttpResponseMessage response, Stream stream)
    : WebDavResponse((int)response.StatusCode, response.ReasonPhrase), IDisposable
{
    public Stream Stream { get; } = stream;

    public void Dispose()
    {
        Stream.Dispose();
        response.Dispose();
    }
}

public class WebDavProperty(XName name, string value)
{
    public XName Name { get; } = name;
    public string Value { get; } = value;
}

/// <summary>
/// Unlike WebDav.Client's resource, which also carries display name, content type and language,
/// creation and change dates, a hidden flag, locks and property statuses, this stub has only these
/// five members.
/// </summary>
public class WebDavResource
{
    public string Uri { get; init; } = string.Empty;
    public bool IsCollection { get; init; }
    public string? ETag { get; init; }
    public long? ContentLength { get; init; }
    public IReadOnlyCollection<WebDavProperty> Properties { get; init; } = [];
}
