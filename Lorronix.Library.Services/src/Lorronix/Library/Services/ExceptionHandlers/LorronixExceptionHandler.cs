/*
 * Turns any unhandled exception into a ProblemDetails JSON body carrying the exception's type
 * name, message and request path. It returns true so the exception-handling middleware treats the
 * exception as handled. Example: an InvalidOperationException yields Type
 * "InvalidOperationException".
 */
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Lorronix.Library.Services.ExceptionHandlers;

internal sealed class LorronixExceptionHandler : IExceptionHandler
{
    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        var problemDetails = new ProblemDetails
        {
            Status = StatusCodes.Status500InternalServerError,
            Type = exception.GetType().Name,
            Title = "An unexpected error occurred",
            Detail = exception.Message,
            Instance = httpContext.Request.Path
        };
        await httpContext.Response.WriteAsJsonAsync(problemDetails, cancellationToken);
        return true;
    }
}
