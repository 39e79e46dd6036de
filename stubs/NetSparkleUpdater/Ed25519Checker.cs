// Stand-in for NetSparkleUpdater (not served): Ed25519 signature checks (base64 key and signatures) through BouncyCastle.
using System.Text;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace NetSparkleUpdater.SignatureVerifiers;

public class Ed25519Checker : ISignatureVerifier
{
    private readonly Ed25519PublicKeyParameters? _publicKey;

    public Ed25519Checker(SecurityMode mode, string? publicKey)
    {
        SecurityMode = mode;
        try
        {
            _publicKey = string.IsNullOrWhiteSpace(publicKey) ? null : new Ed25519PublicKeyParameters(Convert.FromBase64String(publicKey.Trim()), 0);
        }
        catch (Exception exception) when (exception is FormatException or ArgumentException)
        {
            _publicKey = null;
        }
    }

    public SecurityMode SecurityMode { get; set; }

    public bool HasValidKeyInformation() => _publicKey is not null;

    public ValidationResult VerifySignature(string signature, byte[] dataToVerify)
    {
        // With UseIfPossible, a missing signature gives Unchecked here even with a key loaded; the
        // library's checker gives Invalid in that case, and returns Unchecked for Unsafe mode
        // before verifying anything.
        if (string.IsNullOrWhiteSpace(signature) || _publicKey is null)
        {
            return SecurityMode is SecurityMode.UseIfPossible ? ValidationResult.Unchecked : ValidationResult.Invalid;
        }

        try
        {
            var signer = new Ed25519Signer();
            signer.Init(false, _publicKey);
            signer.BlockUpdate(dataToVerify, 0, dataToVerify.Length);
            return signer.VerifySignature(Convert.FromBase64String(signature.Trim())) ? ValidationResult.Valid : ValidationResult.Invalid;
        }
        catch (FormatException)
        {
            return ValidationResult.Invalid;
        }
    }

    public ValidationResult VerifySignatureOfFile(string signature, string binaryPath) =>
        SecurityMode is SecurityMode.Unsafe or SecurityMode.OnlyVerifyAppCast
            ? ValidationResult.Unchecked
            : VerifySignature(signature, File.ReadAllBytes(binaryPath));

    public ValidationResult VerifySignatureOfString(string signature, string data) =>
        SecurityMode is SecurityMode.Unsafe or SecurityMode.OnlyVerifySoftwareDownloads
            ? ValidationResult.Unchecked
            : VerifySignature(signature, Encoding.UTF8.GetBytes(data));
}
