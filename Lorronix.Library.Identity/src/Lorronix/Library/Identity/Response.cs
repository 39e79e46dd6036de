/*
 * Base for responses that carry an error code and description; the protected parameterless
 * constructor leaves Error and ErrorDescription null.
 */
namespace Lorronix.Library.Identity;

public abstract class Response
{
    public string Error { get; }
    public string ErrorDescription { get; }

    protected Response()
    {
    }

    protected Response(string error, string errorDescription)
    {
        Error = error;
        ErrorDescription = errorDescription;
    }
}
