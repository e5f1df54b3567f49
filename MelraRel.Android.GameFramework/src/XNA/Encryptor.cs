/*
 * Keeps one key string and offers generic Encrypt and Decrypt calls for any SymmetricAlgorithm
 * type with a parameterless constructor; each passes the input on to an overload with true added.
 */
namespace MelraRel.Android.GameFramework.XNA {
    public partial class Encryptor {
        private string key = "";
        public Encryptor(string key) {
            this.key = key;
        }

        public string Encrypt<TSymmetricAlgorithm>(string input) where TSymmetricAlgorithm : System.Security.Cryptography.SymmetricAlgorithm, new() {
            return Encrypt<TSymmetricAlgorithm>(input,true);
        }

        public string Decrypt<TSymmetricAlgorithm>(string input) where TSymmetricAlgorithm : System.Security.Cryptography.SymmetricAlgorithm, new() {
            return Decrypt<TSymmetricAlgorithm>(input,true);
        }

        public static bool ValidateKey(string encryptKey) {
            // Only a non-empty string of exactly 16 characters passes, so a 15-character key
            // returns false.
            if (string.IsNullOrEmpty(encryptKey) || encryptKey.Length != 16) {
                return false;
            }

            return true;
        }
    }
}
