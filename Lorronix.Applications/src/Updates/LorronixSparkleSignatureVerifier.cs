/*
 * Checks NetSparkleUpdater downloads by Authenticode. A file passes only when its signing
 * certificate builds an X509 chain and CertificateValidator.VerifyFile also succeeds. Strings and
 * byte arrays are never verified: they get Unchecked or Invalid depending on SecurityMode. The
 * signature argument goes unused in every method.
 */
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace Lorronix.Applications.Updates;

internal sealed class LorronixSparkleSignatureVerifier : ISignatureVerifier
{
    private readonly ILogger<LorronixSparkleSignatureVerifier> _logger;

    public SecurityMode SecurityMode { get; set; }

    public LorronixSparkleSignatureVerifier(ILogger<LorronixSparkleSignatureVerifier> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Always true, because checks rely on the file's embedded certificate rather than a configured
    /// key.
    /// </summary>
    public bool HasValidKeyInformation()
    {
        return true;
    }

    /// <summary>
    /// Only installers are checked, by their Authenticode signature; other data is left unchecked
    /// where the security mode allows it, and refused otherwise.
    /// </summary>
    public ValidationResult VerifySignature(string signature, byte[] dataToVerify)
    {
        return SecurityMode is SecurityMode.Unsafe or SecurityMode.OnlyVerifySoftwareDownloads ? ValidationResult.Unchecked : ValidationResult.Invalid;
    }

    public ValidationResult VerifySignatureOfFile(string signature, string binaryPath)
    {
        try
        {
            // Throws for an unsigned file; the catch turns that into Invalid.
            var originalCertificate = X509Certificate.CreateFromSignedFile(binaryPath);
            var certificate = new X509Certificate2(originalCertificate.Handle);
            using (var chain = new X509Chain { })
            {
                // A failed build is only logged here, so the element certificates below are still
                // disposed before the result is returned.
                var isValid = chain.Build(certificate);
                if (!isValid)
                {
                    foreach (var chainStatus in chain.ChainStatus)
                    {
                        _logger.LogError("Chain error: [Status = {Status}] [StatusInformation = {StatusInformation}]", chainStatus.Status, chainStatus.StatusInformation);
                    }
                }

                // Releases the certificate objects the chain created for each element.
                for (var i = 0; i < chain.ChainElements.Count; i++)
                {
                    chain.ChainElements[i].Certificate.Dispose();
                }

                // The chain only vouches for the signer; the file's hash is checked against the
                // signature as well.
                return isValid && CertificateValidator.VerifyFile(binaryPath) ? ValidationResult.Valid : ValidationResult.Invalid;
            }
        }
        catch (Exception exception)
        {
            // Any failure, such as a missing file, yields Invalid instead of propagating.
            _logger.LogError(exception, "Error trying to verify installer signature: {FilePath}", binaryPath);
            return ValidationResult.Invalid;
        }
    }

    public ValidationResult VerifySignatureOfString(string signature, string data)
    {
        // Same mode rule as VerifySignature: stricter modes reject the string outright.
        return SecurityMode is SecurityMode.Unsafe or SecurityMode.OnlyVerifySoftwareDownloads ? ValidationResult.Unchecked : ValidationResult.Invalid;
    }
}
