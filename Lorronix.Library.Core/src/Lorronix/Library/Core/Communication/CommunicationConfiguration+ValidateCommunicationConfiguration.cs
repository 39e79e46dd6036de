using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Library.Core.Communication;

/// <summary>
///     Configuration for ProxyCredentials
/// </summary>
public class ProxyCredentials
{
    /// <summary>
    ///     Proxy server username
    /// </summary>
    public string? UserName
    {
        get;
        set;
    }

    /// <summary>
    ///     Proxy server password
    /// </summary>
    public string? Password
    {
        get;
        set;
    }
}

/// <summary>
///     Configuration for proxy
/// </summary>
public class ProxyConfiguration
{
    /// <summary>
    ///     Proxy server authentication credentials
    /// </summary>
    public ProxyCredentials? Credentials
    {
        get;
        set;
    }

    /// <summary>
    ///     Proxy server uri
    /// </summary>
    public Uri? Uri
    {
        // Null when the section omits it; consumers of this type must handle a missing proxy
        // address.
        get;
        set;
    }

    /// <summary>
    ///     List of hosts that can bypass the proxy
    /// </summary>
    public string[]? Bypass
    {
        // Null and an empty array both mean that no host bypasses the proxy.
        get;
        set;
    }

    /// <summary>
    ///     Indicates whether or not to bypass the proxy if the host can be found locally
    /// </summary>
    public bool BypassProxyOnLocal
    {
        get;
        set;
    }
}

/// <summary>
///     Configuration for communication
/// </summary>
public class CommunicationConfiguration
{
    /// <summary>
    ///     Configuration's client id.
    /// </summary>
    public string? ClientId
    {
        get;
        set;
    }

    /// <summary>
    ///     Proxy configuration.
    /// </summary>
    public ProxyConfiguration? Proxy
    {
        get;
        set;
    }

    /// <summary>
    ///     Indicates whether the certificate should be validated when performing a request.
    /// </summary>
    public bool ValidateCertificate
    {
        get;
        set;
    }
}
