using System.Security.Cryptography.X509Certificates;

namespace Lorronix.Applications.Updates
{
    internal sealed class CertificateValidator : ICertificateValidator
    {
        /// <summary>
        /// Throws when the file carries no signature; callers must treat an exception as a failed
        /// check.
        /// </summary>
        public bool Validate(string filePath)
        {
            var certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath).Handle);
            // Verify checks the certificate chain of the signer, not the file's hash against the
            // signature.
            return certificate.Verify();
        }
    }
}
