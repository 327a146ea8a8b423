// Stand-in for the BouncyCastle CertificateRequest bundled in Best HTTP
// (BestHTTP.SecureProtocol.Org.BouncyCastle.Crypto.Tls): a server's TLS request for a client certificate. The
// project only names the type (Org/BouncyCastle/Crypto/Tls2/IClientCredentialsProvider.cs); no member is used.
namespace BestHTTP.SecureProtocol.Org.BouncyCastle.Crypto.Tls
{
    public class CertificateRequest
    {
    }
}
