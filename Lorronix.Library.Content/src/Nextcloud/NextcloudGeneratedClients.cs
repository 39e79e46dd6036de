/*
 * The three OCS clients share one base. It keeps the HttpClient and serializer options given at
 * construction and hands them to subclasses through protected properties. Each subclass adds only
 * its marker interface.
 */
using System.Text.Json;

namespace Lorronix.Library.Content.Nextcloud;

// The Nextcloud OCS clients that the registrations create on "NextcloudHttpClient". The project
// calls none of their operations, so only their construction is here.
public interface INextcloudCoreV2Client;

public interface INextcloudCoreLoginClient;

public interface INextcloudProvisioningApiCloudClient;

/// <summary>
/// Abstract, so only the three subclasses below are created.
/// </summary>
public abstract class NextcloudGeneratedClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
{
    protected HttpClient HttpClient { get; } = httpClient;
    protected JsonSerializerOptions JsonSerializerSettings { get; } = jsonSerializerOptions;
    public bool ReadResponseAsString { get; set; }
}

public class NextcloudCoreV2Client(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
    : NextcloudGeneratedClient(httpClient, jsonSerializerOptions), INextcloudCoreV2Client;

public class NextcloudCoreLoginClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
    : NextcloudGeneratedClient(httpClient, jsonSerializerOptions), INextcloudCoreLoginClient;

public class NextcloudProvisioningApiCloudClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions)
    : NextcloudGeneratedClient(httpClient, jsonSerializerOptions), INextcloudProvisioningApiCloudClient;
