/*
 * Wraps Crypter with key strings read from the StaticSettings singleton and pairs each operation
 * with its inverse. Signing with ServerSignPrivate is checked with ServerSignPublic, and each
 * encrypt with a public key is undone by the decrypt that uses the matching private key. Strings
 * cross to bytes and back as UTF-8, so text round-trips unchanged. The command descriptors call
 * these methods from WriteTo and ReadFrom.
 */
namespace GalveDor
{
    using System.Text;
    using WelmeTix;

    public static class ELNEROCrypter
    {
        /// <summary>
        /// Both sides sign and verify the UTF-8 bytes of this constant, so changing it on only one
        /// side makes every check fail.
        /// </summary>
        public const string HostConnectSecret = "HostConnectSecret";

        public static byte[] SignServerSettings(string data)
        {
            byte[] buff = Encoding.UTF8.GetBytes(data);
            byte[] result = Crypter.Sign(buff, SingletonManual<StaticSettings>.Instance.ServerSignPrivate);
            return result;
        }

        /// <summary>
        /// This takes raw bytes rather than a string, so callers must encode the data exactly as
        /// SignServerSettings did.
        /// </summary>
        public static bool VerifyServerSettings(byte[] data, byte[] signature)
        {
            bool result = Crypter.VerifySign(data, signature, SingletonManual<StaticSettings>.Instance.ServerSignPublic);
            return result;
        }

        public static byte[] EncryptServerSettings(string data)
        {
            byte[] buff = Encoding.UTF8.GetBytes(data);
            byte[] result = Crypter.EncryptRSA(buff, SingletonManual<StaticSettings>.Instance.ServerRSAPublic);
            return result;
        }

        public static string DecryptServerSettings(byte[] data)
        {
            byte[] buff = Crypter.DecryptRSA(data, SingletonManual<StaticSettings>.Instance.ServerRSAPrivate);
            string result = Encoding.UTF8.GetString(buff);
            return result;
        }

        /// <summary>
        /// Each kind of data uses its own key pair in StaticSettings, separate from the server
        /// settings pair.
        /// </summary>
        public static byte[] EncryptUserPassword(string data)
        {
            byte[] buff = Encoding.UTF8.GetBytes(data);
            byte[] result = Crypter.EncryptRSA(buff, SingletonManual<StaticSettings>.Instance.UserPasswordRSAPublic);
            return result;
        }

        public static string DecryptUserPassword(byte[] data)
        {
            byte[] buff = Crypter.DecryptRSA(data, SingletonManual<StaticSettings>.Instance.UserPasswordRSAPrivate);
            string result = Encoding.UTF8.GetString(buff);
            return result;
        }

        /// <summary>
        /// The token uses Crypter's Combine pair instead of the RSA pair used above, and
        /// DecryptFacebokToken reverses it with the matching private key.
        /// </summary>
        public static byte[] EncryptFacebookToken(string data)
        {
            byte[] buff = Encoding.UTF8.GetBytes(data);
            byte[] result = Crypter.EncryptCombine(buff, SingletonManual<StaticSettings>.Instance.FacebookTokenRSAPublic);
            return result;
        }

        public static string DecryptFacebokToken(byte[] data)
        {
            byte[] buff = Crypter.DecryptCombine(data, SingletonManual<StaticSettings>.Instance.FacebookTokenRSAPrivate);
            string result = Encoding.UTF8.GetString(buff);
            return result;
        }
    }
}
