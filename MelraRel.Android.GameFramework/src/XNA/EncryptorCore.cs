/*
 * Encrypts and decrypts text with any symmetric algorithm type, building a fresh instance for each
 * call from the class's key field through Create. Encrypt turns UTF-8 text into cipher text shown
 * as Base64 or hex. Decrypt reverses this and needs the same algorithm type and base64 flag.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace MelraRel.Android.GameFramework.XNA {
    public partial class Encryptor {
        /// <summary>
        /// The UTF-8 bytes of the key are both key and IV (cut to the block size). base64 picks
        /// the text form of the cipher: Base64 when true, hexadecimal when false.
        /// </summary>
        public string Encrypt<TSymmetricAlgorithm>(string input, bool base64) where TSymmetricAlgorithm : SymmetricAlgorithm, new() {
            using (var algorithm = Create<TSymmetricAlgorithm>())
            using (var transform = algorithm.CreateEncryptor()) {
                byte[] data = Encoding.UTF8.GetBytes(input);
                byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                // Hex output is upper-case; Convert.FromHexString in Decrypt accepts either case.
                return base64 ? Convert.ToBase64String(result) : Convert.ToHexString(result);
            }
        }

        public string Decrypt<TSymmetricAlgorithm>(string input, bool base64) where TSymmetricAlgorithm : SymmetricAlgorithm, new() {
            using (var algorithm = Create<TSymmetricAlgorithm>())
            using (var transform = algorithm.CreateDecryptor()) {
                // The flag must match the one given to Encrypt, or the text is parsed in the wrong
                // form.
                byte[] data = base64 ? Convert.FromBase64String(input) : Convert.FromHexString(input);
                byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                return Encoding.UTF8.GetString(result);
            }
        }

        private TSymmetricAlgorithm Create<TSymmetricAlgorithm>() where TSymmetricAlgorithm : SymmetricAlgorithm, new() {
            var algorithm = new TSymmetricAlgorithm();
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            // The Key setter throws unless the byte count is a size the algorithm accepts, e.g.
            // 16, 24 or 32 bytes for Aes.
            algorithm.Key = keyBytes;
            // For a 128-bit block, as in Aes, this copies key bytes 0 to 15, and throws if the key
            // is shorter. Key and IV never change, so equal input always gives equal cipher text.
            algorithm.IV = new ArraySegment<byte>(keyBytes, 0, algorithm.BlockSize / 8).ToArray();
            return algorithm;
        }
    }
}
