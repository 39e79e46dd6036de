/*
 * Turns a password-protected PKCS#12 stream into a .NET X509Certificate2 that holds its RSA
 * private key, using BouncyCastle to read the store and the first entry's certificate and key.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace LorronixLicenseServer.Security;

public static class CertificateLoader
{
    public static X509Certificate2 Load(Stream stream, string password)
    {
        char[] keyStorePassword = password.ToCharArray();

        Pkcs12Store store = new Pkcs12StoreBuilder().Build();
        store.Load(stream, keyStorePassword);
        // Only the first alias is used; an empty store makes First throw, and that alias must hold
        // both a certificate and a key.
        string alias = store.Aliases.Cast<string>().First();
        X509CertificateEntry certificateEntry = store.GetCertificate(alias);
        X509Certificate certificate = certificateEntry.Certificate;
        Org.BouncyCastle.Crypto.AsymmetricKeyParameter asymmetricKeyParameter = store.GetKey(alias).Key;

        X509Certificate2 certificate2 = new X509Certificate2(certificate.GetEncoded());
        // The key must be an RSA private CRT key; any other key type makes the cast yield null.
        RSAParameters rsaParameters = Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters(asymmetricKeyParameter as Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters);
        RSA rsa = RSA.Create();
        rsa.ImportParameters(rsaParameters);

        return RSACertificateExtensions.CopyWithPrivateKey(certificate2, rsa);
    }
}
