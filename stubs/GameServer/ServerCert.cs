// The stand-in game server's self-signed TLS certificate for localhost and 127.0.0.1. The PEM (public part) is what
// a client process trusts through SSL_CERT_FILE; the PFX beside it (same name, .pfx) holds the key the server uses.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace GameServer
{
    public static class ServerCert
    {
        public static string PfxPathFor(string pemPath)
        {
            return Path.ChangeExtension(pemPath, ".pfx");
        }

        // Makes a new certificate and writes the PEM and the PFX.
        public static X509Certificate2 Make(string pemPath, string pfxPath = null)
        {
            pfxPath ??= PfxPathFor(pemPath);
            using RSA rsa = RSA.Create(2048);
            CertificateRequest request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
            san.AddDnsName("localhost");
            san.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(san.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));

            string dir = Path.GetDirectoryName(Path.GetFullPath(pemPath));
            Directory.CreateDirectory(dir);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(pfxPath)));
            File.WriteAllText(pemPath, cert.ExportCertificatePem() + "\n");
            File.WriteAllBytes(pfxPath, cert.Export(X509ContentType.Pfx));
            return Load(pfxPath);
        }

        public static X509Certificate2 Load(string pfxPath)
        {
            return X509CertificateLoader.LoadPkcs12FromFile(pfxPath, null);
        }

        // Loads the certificate whose PEM is at pemPath, making both files first when the PFX is missing.
        public static X509Certificate2 LoadOrMake(string pemPath)
        {
            string pfx = PfxPathFor(pemPath);
            return File.Exists(pfx) && File.Exists(pemPath) ? Load(pfx) : Make(pemPath, pfx);
        }
    }
}
