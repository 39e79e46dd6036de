/*
 * Builds an absolute URL by resolving the app-relative path from Content against a base made from
 * the current request's scheme and host.
 */
using System;
using Microsoft.AspNetCore.Mvc;

namespace Microsoft.AspNetCore.Mvc;

public static class UrlHelperExtensions
{
    public static string AbsoluteContent(this IUrlHelper urlHelper, string? contentPath)
    {
        var httpRequest = urlHelper.ActionContext.HttpContext.Request;
        return new Uri(new Uri(httpRequest.Scheme + Uri.SchemeDelimiter + httpRequest.Host.Value),
            urlHelper.Content(contentPath)).ToString();
    }
}
