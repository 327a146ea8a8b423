/*
 * Implements ICertificateVerifyer with a check that accepts every target URI and certificate
 * chain.
 */
using BestHTTP.SecureProtocol.Org.BouncyCastle.Asn1.X509;
using System;

namespace Org.BouncyCastle.Crypto.Tls2
{
    public class AlwaysValidVerifyer : ICertificateVerifyer
    {
        public bool IsValid(Uri targetUri, X509CertificateStructure[] certs)
        {
            // Neither argument is read, so null or empty input also yields true.
            return true;
        }
    }
}
