/*
 * Exercises application container encryption: a zip package holding metadata.yml is encrypted with
 * a password into a container. The container's header can be validated and its metadata read
 * without the password, and it decrypts back to the same bytes. Other tests damage the container
 * or use the wrong key and expect failures, and the last test checks the lower-level password
 * encryption service directly. Each test instance builds its own service provider, so tests share
 * no state.
 */
using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Content.Encryption;
using Lorronix.Content.Encryption.Applications;

namespace Lorronix.Library.Files.Tests;

public class EncryptionTests
{
    private readonly IApplicationEncryptionService _service;
    private readonly IEncryptionService _encryptionService;
    /// <summary>
    /// Harness.Metadata gives run.exe as the entry point, which ReadMetadata must report back.
    /// </summary>
    private readonly byte[] _package = Harness.Zip(("metadata.yml", Harness.Metadata("ChEmu", "3.2.0")), ("run.exe", "binary"));

    public EncryptionTests()
    {
        var services = new ServiceCollection();
        services.AddSingleton<IFileSystem, FileSystem>();
        services.AddMetadataSerialization();
        services.AddApplicationsMetadata();
        services.AddContentEncryption();
        services.AddApplicationsContentEncryption();
        var provider = services.BuildServiceProvider();
        _service = provider.GetRequiredService<IApplicationEncryptionService>();
        _encryptionService = provider.GetRequiredService<IEncryptionService>();
    }

    private async Task<byte[]> Encrypt(string password)
    {
        using var destination = new MemoryStream();
        Assert.True((await _service.Encrypt(new MemoryStream(_package), password, destination, default)).IsSuccess);
        return destination.ToArray();
    }

    [Fact]
    public async Task Container_Encrypts_Validates_ReadsMetadata_AndDecrypts()
    {
        var container = await Encrypt("secret");

        // The first 12 bytes are the ASCII magic, and Validate_Rejects_DamagedHeader edits bytes
        // right after it.
        Assert.Equal("LORRONIX_APP"u8.ToArray(), container[..12]);
        Assert.True((await _service.Validate(new MemoryStream(container), default)).IsSuccess);
        var metadata = await _service.ReadMetadata(new MemoryStream(container), default);
        Assert.Equal(("ChEmu", "run.exe"), (metadata.Value.Identifier, metadata.Value.EntryPoint));
        using var decrypted = new MemoryStream();
        Assert.True((await _service.Decrypt(new MemoryStream(container), "secret", decrypted, default)).IsSuccess);
        Assert.Equal(_package, decrypted.ToArray());
    }

    [Fact]
    public async Task Decrypt_Fails_WithWrongKey_OrDamagedChunk()
    {
        var container = await Encrypt("secret");
        Assert.True((await _service.Decrypt(new MemoryStream(container), "other", new MemoryStream(), default)).IsFailed);

        // Flipping every bit of a byte near the end damages encrypted data rather than the header,
        // so the decryption step itself has to catch it.
        container[^5] ^= 0xFF;
        Assert.True((await _service.Decrypt(new MemoryStream(container), "secret", new MemoryStream(), default)).IsFailed);
    }

    [Fact]
    public async Task Validate_Rejects_DamagedHeader()
    {
        var container = await Encrypt("secret");
        var badMagic = container.ToArray();
        badMagic[0] = (byte)'X';
        var badVersion = container.ToArray();
        // Going by the variable names, byte 12 is the format version and bytes 16 to 19 hold a
        // length. An int.MaxValue length and a 10-byte cut that ends inside the magic must fail
        // too.
        badVersion[12] = 2;
        var badLength = container.ToArray();
        BitConverter.GetBytes(int.MaxValue).CopyTo(badLength, 16);

        foreach (var damaged in new[] { badMagic, badVersion, badLength, container[..10] })
        {
            Assert.True((await _service.Validate(new MemoryStream(damaged), default)).IsFailed);
        }
    }

    [Fact]
    public async Task Encrypt_Fails_ForPackageWithoutMetadata()
    {
        var result = await _service.Encrypt(new MemoryStream(Harness.Zip(("run.exe", "x"))), "secret", new MemoryStream(), default);
        Assert.True(result.IsFailed);
    }

    [Fact]
    public void AesGcm_SaltsEachEncryption_AndRejectsShortInput()
    {
        var data = "hello"u8.ToArray();
        var first = _encryptionService.Encrypt(data, "pw").Value;

        // The output is 44 bytes longer than the input (16 + 12 + 16), so the five bytes of hello
        // become 49. A 20-byte slice is shorter than that overhead and must fail.
        Assert.Equal(16 + 12 + 16 + data.Length, first.Length);
        // Encrypting the same data with the same password twice must give different bytes.
        Assert.NotEqual(first, _encryptionService.Encrypt(data, "pw").Value);
        Assert.Equal(data, _encryptionService.Decrypt(first, "pw").Value);
        Assert.True(_encryptionService.Decrypt(first[..20], "pw").IsFailed);
    }
}
