using BestHTTP.SecureProtocol.Org.BouncyCastle.Crypto.Tls;

namespace Org.BouncyCastle.Crypto.Tls2
{
    /// <summary>
    /// Use this interface to provide client side certificate and key pair
    /// </summary>
    public interface IClientCredentialsProvider
    {
        /// <summary>
        /// Gets the client credentials.
        /// </summary>
        /// <returns>
        /// The client credentials.
        /// </returns>
        /// <param name='context'>
        /// Context.
        /// </param>
        /// <param name='certificateRequest'>
        /// Certificate request.
        /// </param>
        TlsCredentials GetClientCredentials(TlsContext context, CertificateRequest certificateRequest);
    }
}
