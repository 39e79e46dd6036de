// Stand-in for the WebDav.Client package (not served): a WebDAV client over HttpClient with the
// calls that the content library makes (PROPFIND, PROPPATCH, GET, PUT, MKCOL, DELETE).
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace WebDav;

public interface IWebDavClient : IDisposable
{
    Task<PropfindResponse> Propfind(string requestUri, PropfindParameters parameters);
    Task<ProppatchResponse> Proppatch(string requestUri, ProppatchParameters parameters);
    Task<WebDavStreamResponse> GetRawFile(string requestUri, GetFileParameters parameters);
    Task<WebDavResponse> PutFile(string requestUri, Stream stream, PutFileParameters parameters);
    Task<WebDavResponse> Mkcol(string requestUri, MkColParameters parameters);
    Task<WebDavResponse> Delete(string requestUri, DeleteParameters parameters);
}

public class WebDavClient(HttpClient httpClient) : IWebDavClient
{
    private static readonly XNamespace Dav = "DAV:";

    public async Task<PropfindResponse> Propfind(string requestUri, PropfindParameters parameters)
    {
        var body = parameters.RequestType == PropfindRequestType.NamedProperties
            ? new XElement(Dav + "prop", parameters.CustomProperties.Select(p => new XElement(p)))
            : new XElement(Dav + "allprop");
        using var request = CreateRequest("PROPFIND", requestUri, new XElement(Dav + "propfind", body));
        foreach (var header in parameters.Headers)
        {
            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }

        if (!request.Headers.Contains("Depth"))
        {
            request.Headers.Add("Depth", "1");
        }

        using var response = await httpClient.SendAsync(request, parameters.CancellationToken);
        IReadOnlyCollection<WebDavResource> resources = [];
        if (response.StatusCode == HttpStatusCode.MultiStatus)
        {
            resources = ParseResources(XDocument.Parse(await response.Content.ReadAsStringAsync(parameters.CancellationToken)));
        }

        return new PropfindResponse((int)response.StatusCode, response.ReasonPhrase, resources);
    }

    /// <summary>
    /// Unlike WebDav.Client, whose ProppatchResponse keeps the 207 code and lists a status for each
    /// property, this stub returns one code: the first status outside 200–299 in the multistatus
    /// body, or the HTTP code when all succeed.
    /// </summary>
    public async Task<ProppatchResponse> Proppatch(string requestUri, ProppatchParameters parameters)
    {
        var update = new XElement(Dav + "propertyupdate");
        if (parameters.PropertiesToSet.Count > 0)
        {
            update.Add(new XElement(Dav + "set", new XElement(Dav + "prop",
                parameters.PropertiesToSet.Select(p => new XElement(p.Key, p.Value)))));
        }

        if (parameters.PropertiesToRemove.Count > 0)
        {
            update.Add(new XElement(Dav + "remove", new XElement(Dav + "prop",
                parameters.PropertiesToRemove.Select(p => new XElement(p)))));
        }

        using var request = CreateRequest("PROPPATCH", requestUri, update);
        using var response = await httpClient.SendAsync(request, parameters.CancellationToken);
        var statusCode = (int)response.StatusCode;
        if (response.StatusCode == HttpStatusCode.MultiStatus)
        {
            // A property that could not be changed makes the whole update fail.
            var failed = XDocument.Parse(await response.Content.ReadAsStringAsync(parameters.CancellationToken))
                .Descendants(Dav + "status")
                .Select(s => ParseStatus(s.Value))
                .FirstOrDefault(s => s is < 200 or > 299);
            statusCode = failed ?? statusCode;
        }

        return new ProppatchResponse(statusCode, response.ReasonPhrase);
    }

    public async Task<WebDavStreamResponse> GetRawFile(string requestUri, GetFileParameters parameters)
    {
        var response = await httpClient.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, parameters.CancellationToken);
        return new WebDavStreamResponse(response, await response.Content.ReadAsStreamAsync(parameters.CancellationToken));
    }

    /// <summary>
    /// WebDav.Client sends the Content-Type given in PutFileParameters, application/octet-stream by
    /// default; this stub sends no Content-Type, since a bare StreamContent has none.
    /// </summary>
    public async Task<WebDavResponse> PutFile(string requestUri, Stream stream, PutFileParameters parameters)
    {
        using var content = new StreamContent(stream);
        using var response = await httpClient.PutAsync(requestUri, content, parameters.CancellationToken);
        return new WebDavResponse((int)response.StatusCode, response.ReasonPhrase);
    }

    public Task<WebDavResponse> Mkcol(string requestUri, MkColParameters parameters) =>
        Send("MKCOL", requestUri, parameters.CancellationToken);

    public Task<WebDavResponse> Delete(string requestUri, DeleteParameters parameters) =>
        Send("DELETE", requestUri, parameters.CancellationToken);

    private async Task<WebDavResponse> Send(string method, string requestUri, CancellationToken cancellationToken)
    {
        using var request = CreateRequest(method, requestUri, null);
        using var response = await httpClient.SendAsync(request, cancellationToken);
        return new WebDavResponse((int)response.StatusCode, response.ReasonPhrase);
    }

    private static HttpRequestMessage CreateRequest(string method, string requestUri, XElement? body)
    {
        var request = new HttpRequestMessage(new HttpMethod(method), new Uri(requestUri, UriKind.RelativeOrAbsolute));
        if (body is not null)
        {
            request.Content = new StringContent(new XDocument(body).ToString(), Encoding.UTF8, "application/xml");
        }

        return request;
    }

    private static WebDavResource[] ParseResources(XDocument document) =>
        document.Descendants(Dav + "response").Select(response =>
        {
            var properties = response.Elements(Dav + "propstat")
                .Where(p => ParseStatus((string?)p.Element(Dav + "status")) is null or (>= 200 and <= 299))
                .SelectMany(p => p.Element(Dav + "prop")?.Elements() ?? [])
                .ToArray();
            string? Value(string name) => properties.FirstOrDefault(p => p.Name == Dav + name)?.Value;

            var href = (string?)response.Element(Dav + "href") ?? string.Empty;

            // Collections are told by their resource type, or, when it wasn't asked for, by the
            // trailing slash of their address.
            return new WebDavResource
            {
                Uri = href,
                IsCollection = href.EndsWith('/') || properties.Any(p => p.Name == Dav + "resourcetype" && p.Element(Dav + "collection") is not null),
                ETag = Value("getetag"),
                ContentLength = long.TryParse(Value("getcontentlength"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var length) ? length : null,
                Properties = properties.Select(p => new WebDavProperty(p.Name, p.Value)).ToArray(),
            };
        }).ToArray();

    // "HTTP/1.1 200 OK" gives 200.
    private static int? ParseStatus(string? status) =>
        status?.Split(' ') is [_, var code, ..] && int.TryParse(code, CultureInfo.InvariantCulture, out var value) ? value : null;

    public void Dispose()
    {
        httpClient.Dispose();
        GC.SuppressFinalize(this);
    }
}
