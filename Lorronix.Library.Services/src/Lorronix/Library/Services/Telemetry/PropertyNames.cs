/*
 * Holds dotted string keys, each prefixed with Lorronix, that name the client id and brand,
 * organization id, user id and version properties.
 */
namespace Lorronix.Library.Services.Telemetry;

public static class PropertyNames
{
	public const string LorronixClientIdPropertyName = "Lorronix.Client.Id";
	public const string LorronixClientBrandPropertyName = "Lorronix.Client.Brand";

	public const string LorronixOrganizationIdPropertyName =
		"Lorronix.Organization.Id";

	public const string LorronixUserIdPropertyName = "Lorronix.User.Id";
	public const string LorronixVersionPropertyName = "Lorronix.Version";
}
