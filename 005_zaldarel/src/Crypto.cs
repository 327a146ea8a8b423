using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using zaldarel;

/// <summary>
/// RSA and AES encryption of byte sequences (System.Security.Cryptography).
/// </summary>
public static class Crypto
{
    public static IEnumerable<byte> Encode<T>(AES AES, T o) => AES.Encode(o.ToByte());

    /// <summary>
    /// RSA public key: encodes one block of at most PlaintextByteSize bytes (OAEP SHA-256) into
    /// CiphertextByteSize bytes.
    /// </summary>
    public class RSAPublic
    {
        protected readonly System.Security.Cryptography.RSA Key;
        protected static readonly RSAEncryptionPadding Padding = RSAEncryptionPadding.OaepSHA256;
        protected RSAPublic(System.Security.Cryptography.RSA Key) { this.Key = Key; }
        public RSAPublic(IEnumerable<byte> PublicKeyBinary) : this(System.Security.Cryptography.RSA.Create())
        {
            Key.ImportRSAPublicKey(PublicKeyBinary.ToArray(), out _);
        }
        public byte[] PublicKeyBinary => Key.ExportRSAPublicKey();
        public int CiphertextByteSize => Key.KeySize / 8;
        public int PlaintextByteSize => CiphertextByteSize - 2 * 256 / 8 - 2;
        public IEnumerable<byte> Encode(IEnumerable<byte> Plaintext) => Key.Encrypt(Plaintext.ToArray(), Padding);
    }
    /// <summary>
    /// RSA key pair of the given size, which can also decode.
    /// </summary>
    public class RSA : RSAPublic
    {
        public RSA(int Bits) : base(System.Security.Cryptography.RSA.Create(Bits)) { }
        public IEnumerable<byte> Decode(IEnumerable<byte> Ciphertext) => Key.Decrypt(Ciphertext.ToArray(), Padding);
    }
    /// <summary>
    /// AES in CFB mode with 8-bit feedback and no padding: the ciphertext is exactly as long as
    /// the plaintext, which the pack sizes of IO.BreakPointServer/Client count on. No ciphertext
    /// (null) decodes to no bytes.
    /// </summary>
    public class AES
    {
        public const int BlockSize = 16;
        private readonly Aes Aes = System.Security.Cryptography.Aes.Create();
        protected AES(byte[] Key, byte[] IV)
        {
            Aes.Key = Key;
            Aes.IV = IV;
        }
        public IEnumerable<byte> Encode(IEnumerable<byte> Plaintext) => Aes.EncryptCfb(Plaintext.ToArray(), Aes.IV);
        public IEnumerable<byte> Decode(IEnumerable<byte> Ciphertext) => Ciphertext == null ? new byte[0] : Aes.DecryptCfb(Ciphertext.ToArray(), Aes.IV);
    }
    /// <summary>
    /// AES whose key and IV are made from material of any length: the key is its SHA-256 and the
    /// IV the first 16 bytes of the SHA-256 of the IV material (the key material when none).
    /// </summary>
    public class AESDynamic : AES
    {
        public AESDynamic(string Key) : this(Encoding.UTF8.GetBytes(Key)) { }
        public AESDynamic(IEnumerable<byte> Key, IEnumerable<byte> IV = null)
            : base(SHA256.HashData(Key.ToArray()), SHA256.HashData((IV ?? Key).ToArray()).Take(BlockSize).ToArray()) { }
    }
}
