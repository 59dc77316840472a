// Stand-in for CCAvenue's CCA.Util library, which no package registry serves: it encrypts a
// request for the payment gateway and decrypts its reply with the merchant's working key. Here it
// is AES-GCM under the SHA-256 of the working key, as hex text; the gateway stand-in in
// stubs/Gateway uses it too.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CCA.Util
{
    public class CCACrypto
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        public string Encrypt(string plainText, string workingKey)
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            byte[] sealedText = new byte[NonceSize + plain.Length + TagSize];
            Span<byte> nonce = sealedText.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using (var aes = new AesGcm(Key(workingKey), TagSize))
            {
                aes.Encrypt(nonce, plain, sealedText.AsSpan(NonceSize, plain.Length), sealedText.AsSpan(NonceSize + plain.Length));
            }
            return Convert.ToHexString(sealedText);
        }

        /// <summary>
        /// Throws on text that is not hex, and on a wrong key or altered text.
        /// </summary>
        public string Decrypt(string encText, string workingKey)
        {
            byte[] sealedText = Convert.FromHexString(encText);
            if (sealedText.Length < NonceSize + TagSize)
            {
                throw new CryptographicException("The encrypted text is too short.");
            }
            byte[] plain = new byte[sealedText.Length - NonceSize - TagSize];
            using (var aes = new AesGcm(Key(workingKey), TagSize))
            {
                aes.Decrypt(sealedText.AsSpan(0, NonceSize), sealedText.AsSpan(NonceSize, plain.Length), sealedText.AsSpan(NonceSize + plain.Length), plain);
            }
            return Encoding.UTF8.GetString(plain);
        }

        private static byte[] Key(string workingKey) => SHA256.HashData(Encoding.UTF8.GetBytes(workingKey));
    }
}
