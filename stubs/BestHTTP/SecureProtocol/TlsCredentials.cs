// Stand-in for the BouncyCastle TlsCredentials bundled in Best HTTP
// (BestHTTP.SecureProtocol.Org.BouncyCastle.Crypto.Tls): a TLS client's certificate and key. The project only
// names the type (Org/BouncyCastle/Crypto/Tls2/IClientCredentialsProvider.cs); no member is used.
namespace BestHTTP.SecureProtocol.Org.BouncyCastle.Crypto.Tls
{
    public interface TlsCredentials
    {
    }
}
