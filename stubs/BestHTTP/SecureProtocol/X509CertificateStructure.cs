// Stand-in for the BouncyCastle X509CertificateStructure bundled in Best HTTP
// (BestHTTP.SecureProtocol.Org.BouncyCastle.Asn1.X509): an X.509 certificate. The project only names the type
// (Org/BouncyCastle/Crypto/Tls2/ICertificateVerifyer.cs); no member is used.
namespace BestHTTP.SecureProtocol.Org.BouncyCastle.Asn1.X509
{
    public class X509CertificateStructure
    {
    }
}
