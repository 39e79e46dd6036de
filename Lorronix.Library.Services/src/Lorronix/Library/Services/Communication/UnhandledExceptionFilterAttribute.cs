/*
 * Catches exceptions from actions under /api. It logs the message and full exception at trace
 * level, then replaces the response with a generic 400. Exceptions on other paths are left
 * untouched for later handlers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

namespace Lorronix.Library.Services.Communication;

public class UnhandledExceptionFilterAttribute : ActionFilterAttribute, IExceptionFilter
{
    private readonly ILogger<UnhandledExceptionFilterAttribute> _logger;

    public UnhandledExceptionFilterAttribute(ILogger<UnhandledExceptionFilterAttribute> logger) =>
        _logger = logger;

    [SuppressMessage("Performance", "CA1845:Use span-based \'string.Concat\'",
            Justification = "The exception object is going to impose an implicit ToString() anyways.")]
    public void OnException(ExceptionContext context)
    {
        // This is an ordinal segment match. /api and /api/token qualify, while /apix and
        // /API/token do not.
        if (context.HttpContext.Request.Path.StartsWithSegments("/api", StringComparison.Ordinal))
        {
            var stringBuilder = new StringBuilder();

            stringBuilder
                .Append(context.Exception.Message)
                .Append(context.Exception)
                .AppendLine();

            _logger.LogTrace("{Exception}", stringBuilder.ToString());

            // Clients receive only a fixed message, and the exception details go only to the trace
            // log.
            context.Result = new BadRequestObjectResult("An unexpected error occurred.");
        }
    }
}
