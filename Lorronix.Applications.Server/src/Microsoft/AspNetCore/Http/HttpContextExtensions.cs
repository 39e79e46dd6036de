/*
 * Returns the caller's remote address, converted to IPv4 where possible, or null when the
 * connection has none.
 */
using System.Net;

namespace Microsoft.AspNetCore.Http;

public static class HttpContextExtensions
{
    public static IPAddress? GetIpAddress(this HttpContext httpContext)
    {
        var ipAddress = httpContext.Connection.RemoteIpAddress;

        if (ipAddress is null)
        {
            return null;
        }

        // The IPv6 loopback ::1 becomes 127.0.0.1.
        if (ipAddress.Equals(IPAddress.IPv6Loopback))
        {
            return IPAddress.Loopback;
        }

        return ipAddress.IsIPv4MappedToIPv6 ? ipAddress.MapToIPv4() : ipAddress;
    }
}
