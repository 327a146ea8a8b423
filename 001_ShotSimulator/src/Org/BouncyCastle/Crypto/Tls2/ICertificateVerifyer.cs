using System;
using BestHTTP.SecureProtocol.Org.BouncyCastle.Asn1.X509;

namespace Org.BouncyCastle.Crypto.Tls2
{
    /// <summary>
    /// Interface to abstract certificate verification process
    /// </summary>
    public interface ICertificateVerifyer
    {
        /// <summary>
        /// Determines whether a certificate is valid
        /// </summary>
        /// <returns>
        /// true if the certificate is valid
        /// </returns>
        /// <param name='targetUri'>
        /// Request URI to be verified
        /// </param>
        /// <param name='certs'>
        /// Certificate structure to be verified
        /// </param>
        bool IsValid(Uri targetUri, X509CertificateStructure[] certs);
    }
}
