// Stand-in for a Nextcloud server (can't be had here): the WebDAV file calls under
// remote.php/dav/files/<user>/, the login flow v2 and the OCS current-user check that the content
// library makes. Users come from "Nextcloud:Users" (name = password), files live under
// "Nextcloud:DataPath" (a temporary folder by default), dead properties are kept in memory.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace NextcloudStandIn;

public sealed class NextcloudServer
{
    private static readonly XNamespace Dav = "DAV:";
    private const string DavPrefix = "/remote.php/dav/files/";

    private readonly IConfiguration _configuration;
    private readonly string _dataPath;
    private readonly ConcurrentDictionary<string, string> _appPasswords = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, string?> _loginFlows = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<XName, string>> _deadProperties = new(StringComparer.Ordinal);

    private NextcloudServer(IConfiguration configuration)
    {
        _configuration = configuration;
        _dataPath = configuration["Nextcloud:DataPath"] is { Length: > 0 } path
            ? path
            : Directory.CreateTempSubdirectory("nextcloud-").FullName;
    }

    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var server = new NextcloudServer(app.Configuration);

        app.MapPost("/index.php/login/v2", server.StartLoginFlow);
        // The browser side is one plain form here; the real server shows its full login pages and
        // an explicit grant step.
        app.MapGet("/index.php/login/v2/flow/{token}", (string token) => Results.Content(
            $"<form method=\"post\" action=\"{token}\"><input name=\"user\"/><input name=\"password\" type=\"password\"/><button>Log in</button></form>",
            "text/html"));
        app.MapPost("/index.php/login/v2/flow/{token}", server.GrantLoginFlow).DisableAntiforgery();
        app.MapPost("/index.php/login/v2/poll", server.PollLoginFlow).DisableAntiforgery();
        // This always answers JSON; the real OCS endpoint answers XML unless JSON is asked for by
        // a format parameter or Accept header.
        app.MapGet("/ocs/v2.php/cloud/user", (HttpRequest request) => server.Authenticate(request) is { } user
            ? Results.Json(new { ocs = new { meta = new { status = "ok", statuscode = 200 }, data = new { id = user } } })
            : Results.Unauthorized());
        app.Map(DavPrefix + "{user}/{**path}", server.HandleWebDav);

        return app;
    }

    private string UserFolder(string user) => Directory.CreateDirectory(Path.Combine(_dataPath, user)).FullName;

    private IResult StartLoginFlow(HttpRequest request)
    {
        var token = RandomNumberGenerator.GetHexString(64, true);
        // Flows are kept until polled successfully and never expire here; the real server drops
        // unused login flows after a time limit.
        _loginFlows[token] = null;
        var baseUrl = $"{request.Scheme}://{request.Host}";
        return Results.Json(new
        {
            poll = new { token, endpoint = baseUrl + "/index.php/login/v2/poll" },
            login = baseUrl + "/index.php/login/v2/flow/" + token,
        });
    }

    private IResult GrantLoginFlow(string token, [Microsoft.AspNetCore.Mvc.FromForm] string user, [Microsoft.AspNetCore.Mvc.FromForm] string password)
    {
        if (!_loginFlows.ContainsKey(token) || _configuration[$"Nextcloud:Users:{user}"] != password)
        {
            return Results.Content("Login failed", "text/html", statusCode: StatusCodes.Status403Forbidden);
        }

        var appPassword = RandomNumberGenerator.GetHexString(72, true);
        _appPasswords[appPassword] = user;
        _loginFlows[token] = user + ":" + appPassword;
        return Results.Content("Account connected", "text/html");
    }

    private IResult PollLoginFlow(HttpRequest request, [Microsoft.AspNetCore.Mvc.FromForm] string token)
    {
        // Answers 404 until the browser side granted access; the credentials are handed out once.
        if (!_loginFlows.TryGetValue(token, out var granted) || granted is null || !_loginFlows.TryRemove(token, out _))
        {
            return Results.NotFound();
        }

        var parts = granted.Split(':', 2);
        return Results.Json(new { server = $"{request.Scheme}://{request.Host}", loginName = parts[0], appPassword = parts[1] });
    }

    private string? Authenticate(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ", StringComparison.Ordinal))
        {
            return null;
        }

        string decoded;
        try
        {
            decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..]));
        }
        catch (FormatException)
        {
            return null;
        }

        var parts = decoded.Split(':', 2);
        if (parts.Length != 2 || parts[1].Length == 0)
        {
            return null;
        }

        var valid = _configuration[$"Nextcloud:Users:{parts[0]}"] == parts[1]
                    || (_appPasswords.TryGetValue(parts[1], out var owner) && owner == parts[0]);
        return valid ? parts[0] : null;
    }

    private async Task<IResult> HandleWebDav(HttpContext context, string user, string? path)
    {
        if (Authenticate(context.Request) != user)
        {
            return Results.Unauthorized();
        }

        var relativePath = Uri.UnescapeDataString(path ?? string.Empty).Trim('/');
        var root = UserFolder(user);
        var fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
        if (!fullPath.StartsWith(root, StringComparison.Ordinal))
        {
            return Results.StatusCode(StatusCodes.Status403Forbidden);
        }

        var key = user + "/" + relativePath;
        var exists = File.Exists(fullPath) || Directory.Exists(fullPath);
        var parentExists = Directory.Exists(Path.GetDirectoryName(fullPath));
        var cancellationToken = context.RequestAborted;

        switch (context.Request.Method)
        {
            case "PROPFIND":
                if (!exists)
                {
                    return Results.NotFound();
                }

                var body = await ReadXml(context.Request, cancellationToken);
                var requested = body?.Descendants(Dav + "prop").FirstOrDefault()?.Elements().Select(e => e.Name).ToArray() ?? [];
                var depth = context.Request.Headers["Depth"].ToString();
                var entries = new List<string> { fullPath };
                if (Directory.Exists(fullPath) && depth != "0")
                {
                    entries.AddRange(Directory.EnumerateFileSystemEntries(fullPath, "*",
                        depth == "infinity" ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
                }

                var multistatus = new XElement(Dav + "multistatus",
                    new XAttribute(XNamespace.Xmlns + "d", Dav.NamespaceName),
                    entries.Select(e => DescribeEntry(user, root, e, requested)));
                return MultiStatus(multistatus);
            case "PROPPATCH":
                if (!exists)
                {
                    return Results.NotFound();
                }

                var update = await ReadXml(context.Request, cancellationToken);
                var properties = _deadProperties.GetOrAdd(key, _ => new ConcurrentDictionary<XName, string>());
                var statuses = new List<XElement>();
                foreach (var element in update?.Root?.Elements() ?? [])
                {
                    foreach (var property in element.Element(Dav + "prop")?.Elements() ?? [])
                    {
                        // Live DAV: properties are protected, as on the real server.
                        var allowed = property.Name.Namespace != Dav;
                        if (allowed && element.Name == Dav + "set")
                        {
                            properties[property.Name] = property.Value;
                        }
                        else if (allowed)
                        {
                            properties.TryRemove(property.Name, out _);
                        }

                        statuses.Add(PropStat([new XElement(property.Name)], allowed ? "200 OK" : "403 Forbidden"));
                    }
                }

                return MultiStatus(new XElement(Dav + "multistatus",
                    new XElement(Dav + "response", new XElement(Dav + "href", Href(user, relativePath, false)), statuses)));
            case "GET":
                // Every file is served as application/octet-stream here, while the real server
                // sends a MIME type guessed from the file name.
                return File.Exists(fullPath) ? Results.File(fullPath, "application/octet-stream") : Results.NotFound();
            case "PUT":
                if (!parentExists || Directory.Exists(fullPath))
                {
                    return Results.Conflict();
                }

                await using (var file = File.Create(fullPath))
                {
                    await context.Request.Body.CopyToAsync(file, cancellationToken);
                }

                return Results.StatusCode(exists ? StatusCodes.Status204NoContent : StatusCodes.Status201Created);
            case "MKCOL":
                if (exists)
                {
                    return Results.StatusCode(StatusCodes.Status405MethodNotAllowed);
                }

                if (!parentExists)
                {
                    return Results.Conflict();
                }

                Directory.CreateDirectory(fullPath);
                return Results.StatusCode(StatusCodes.Status201Created);
            case "DELETE":
                if (!exists || relativePath.Length == 0)
                {
                    return Results.NotFound();
                }

                if (Directory.Exists(fullPath))
                {
                    // Deletion is permanent here; a real server with its trash bin app enabled
                    // moves the file or folder to the trash instead.
                    Directory.Delete(fullPath, true);
                }
                else
                {
                    File.Delete(fullPath);
                }

                foreach (var deleted in _deadProperties.Keys.Where(k => k == key || k.StartsWith(key + "/", StringComparison.Ordinal)))
                {
                    _deadProperties.TryRemove(deleted, out _);
                }

                return Results.NoContent();
            default:
                // MOVE, COPY, OPTIONS, LOCK and other methods the real server handles all get 405
                // here.
                return Results.StatusCode(StatusCodes.Status405MethodNotAllowed);
        }
    }

    private XElement DescribeEntry(string user, string root, string fullPath, XName[] requested)
    {
        var relativePath = Path.GetRelativePath(root, fullPath).Replace('\\', '/');
        relativePath = relativePath == "." ? string.Empty : relativePath;
        var isDirectory = Directory.Exists(fullPath);
        FileSystemInfo info = isDirectory ? new DirectoryInfo(fullPath) : new FileInfo(fullPath);
        var length = isDirectory ? 0 : ((FileInfo)info).Length;

        // The etag is hashed from size and modification time, so two writes of equal size in the
        // same tick share one; the fileid comes from the path's string hash, which .NET randomizes
        // per process, so it changes across restarts and with renames, while the real server keeps
        // a stored id per file and a fresh etag per change.
        var live = new List<XElement>
        {
            new(Dav + "resourcetype", isDirectory ? new XElement(Dav + "collection") : null),
            new(Dav + "getetag", "\"" + Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes($"{length}:{info.LastWriteTimeUtc.Ticks}"))) + "\""),
            new(Dav + "getlastmodified", info.LastWriteTimeUtc.ToString("R")),
            new(Dav + "creationdate", info.CreationTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ")),
            new((XNamespace)"http://owncloud.org/ns" + "fileid", Math.Abs(fullPath.GetHashCode()) % 1_000_000),
        };
        if (!isDirectory)
        {
            live.Add(new XElement(Dav + "getcontentlength", length));
        }

        if (_deadProperties.TryGetValue(user + "/" + relativePath, out var dead))
        {
            live.AddRange(dead.Select(p => new XElement(p.Key, p.Value)));
        }

        var response = new XElement(Dav + "response", new XElement(Dav + "href", Href(user, relativePath, isDirectory)));
        if (requested.Length == 0)
        {
            response.Add(PropStat(live, "200 OK"));
            return response;
        }

        var found = live.Where(p => requested.Contains(p.Name)).ToArray();
        var missing = requested.Where(r => found.All(p => p.Name != r)).Select(r => new XElement(r)).ToArray();
        response.Add(PropStat(found, "200 OK"));
        if (missing.Length > 0)
        {
            response.Add(PropStat(missing, "404 Not Found"));
        }

        return response;
    }

    private static string Href(string user, string relativePath, bool isDirectory) =>
        DavPrefix + Uri.EscapeDataString(user) + "/" +
        string.Join('/', relativePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString)) +
        (isDirectory && relativePath.Length > 0 ? "/" : string.Empty);

    private static XElement PropStat(IEnumerable<XElement> properties, string status) =>
        new(Dav + "propstat", new XElement(Dav + "prop", properties), new XElement(Dav + "status", "HTTP/1.1 " + status));

    private static IResult MultiStatus(XElement multistatus) =>
        Results.Content(new XDocument(multistatus).ToString(), "application/xml; charset=utf-8", Encoding.UTF8, (int)HttpStatusCode.MultiStatus);

    private static async Task<XDocument?> ReadXml(HttpRequest request, CancellationToken cancellationToken)
    {
        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync(cancellationToken);
        return text.Length > 0 ? XDocument.Parse(text) : null;
    }
}
