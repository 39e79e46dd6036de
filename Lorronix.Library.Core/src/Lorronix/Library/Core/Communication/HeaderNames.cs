/*
 * Gathers HTTP header names as shared string constants so callers use one spelling; all except
 * Accept-Language are custom X-Lorronix headers.
 */
namespace Lorronix.Library.Core.Communication;

public static class HeaderNames
{
    public const string AcceptLanguage = "Accept-Language";
    public const string LorronixClientId = "X-Lorronix-Client-Id";
    public const string LorronixClientBrand = "X-Lorronix-Client-Brand";
    public const string LorronixApplicationVersion = "X-Lorronix-Application-Version";
    public const string LorronixEngineVersion = "X-Lorronix-Engine-Version";
    public const string LorronixVersion = "X-Lorronix-Version";
}
