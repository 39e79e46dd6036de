/*
 * Checks that the licence client rejects activation tokens not signed by the licence server, both
 * when it asks the server for an update and when it reads a token back from local storage. Each
 * test builds a player host through the shared StandIns fixture and registers the licence client
 * against the fixture's licence server. It also replaces the storage service with a dictionary, so
 * the test can seed and inspect stored values directly. ForgedToken supplies a token with the
 * right issuer, audience and lifetime, signed with a freshly generated RSA key.
 */
using System.Security.Cryptography;
using Lorronix.Applications.License;
using Lorronix.Applications.Storage;
using Lorronix.Library.Machine;
using LorronixLicenseServer.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Lorronix.Applications.Tests;

[Collection(nameof(StandIns))]
public class LicenceTests(StandIns standIns)
{
    /// <summary>A well-formed activation token for this machine, signed by a key that is not the licence server's.</summary>
    private static string ForgedToken() => new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
    {
        Issuer = ActivationConstants.Issuer,
        Audience = ActivationConstants.Audience,
        Subject = new ActivationData(7, "machine", Guid.NewGuid().ToString()).ToIdentity(),
        NotBefore = DateTime.UtcNow.AddMinutes(-1),
        Expires = DateTime.UtcNow.AddDays(30),
        SigningCredentials = new SigningCredentials(new RsaSecurityKey(RSA.Create(2048)), SecurityAlgorithms.RsaSha256),
    });

    /// <summary>
    /// A null token leaves LicenseContext without a licence. The returned storage is the same
    /// instance registered as IStorageService, so the test sees every value the client writes or
    /// deletes.
    /// </summary>
    private async Task<(IHost Host, MemoryStorage Storage)> Player(string? token = null)
    {
        var storage = new MemoryStorage();
        var host = await standIns.Player(configure: (services, _) =>
        {
            services.AddLicenseClient();
            services.Configure<LicenseConfiguration>(o => o.ServerUrl = standIns.LicenseServer);
            services.Configure<LicenseContext>(o => o.Token = token);
            services.AddSingleton<IStorageService>(storage);
            // The machine data provider implementation is found by its full name in the
            // interface's assembly and registered as the concrete type.
            services.AddSingleton(typeof(IMachineDataProvider), typeof(IMachineDataProvider).Assembly.GetType("Lorronix.Library.Machine.MachineDataProvider")!);
        });
        return (host, storage);
    }

    [Fact]
    public async Task Licence_server_refuses_the_update_and_no_licence_is_stored()
    {
        var (host, _) = await Player();
        using (host)
        {
            // With no token configured, the expected answer is Unauthorized, which is distinct
            // from the Refused expected for a forged token below.
            Assert.Equal(ActivationResultCode.Unauthorized, await host.Services.GetRequiredService<IActivationService>().Update(default));
        }

        (host, var storage) = await Player(ForgedToken());
        using (host)
        {
            Assert.Equal(ActivationResultCode.Refused, await host.Services.GetRequiredService<IActivationService>().Update(default));
            // The empty dictionary shows that a refused update wrote nothing to storage.
            Assert.Empty(storage.Values);
        }
    }

    [Fact]
    public async Task Stored_licence_not_signed_by_the_licence_server_is_not_taken_into_use()
    {
        var (host, storage) = await Player();
        using var _ = host;
        var services = host.Services;
        // The forged token is seeded under the ActivationLicense key, which is the value
        // TryToSetLocalToken is expected to pick up.
        storage.SetRegistryValue("ActivationLicense", ForgedToken());
        var activation = services.GetRequiredService<IActivationService>();

        await activation.TryToSetLocalToken(default);

        // The token stays null, so the locally stored forgery never reached the licence context.
        Assert.Null(services.GetRequiredService<IOptions<LicenseContext>>().Value.Token);
        await activation.DeleteLocalLicense(default);
        // Deleting the local licence must also remove the seeded forged entry.
        Assert.Empty(storage.Values);
    }

    /// <summary>The host's storage (the Windows registry in the app) in memory.</summary>
    private sealed class MemoryStorage : IStorageService
    {
        public Dictionary<string, object> Values { get; } = [];

        /// <summary>
        /// The as cast returns null both for a missing key and for a value stored as a different
        /// type.
        /// </summary>
        public T? GetRegistryValue<T>(string value) where T : class => Values.GetValueOrDefault(value) as T;

        public void SetRegistryValue(string value, object data) => Values[value] = data;

        public void DeleteRegistryValue(string value) => Values.Remove(value);
    }
}
