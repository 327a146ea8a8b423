// Stand-in for the BouncyCastle TlsContext bundled in Best HTTP
// (BestHTTP.SecureProtocol.Org.BouncyCastle.Crypto.Tls): the state of a TLS connection. The project only names
// the type (Org/BouncyCastle/Crypto/Tls2/IClientCredentialsProvider.cs); no member is used.
namespace BestHTTP.SecureProtocol.Org.BouncyCastle.Crypto.Tls
{
    public interface TlsContext
    {
    }
}
