/*
 * Declares eight key strings, a public and a private one for each of four uses, which
 * ELNEROCrypter reads through the singleton and a concrete subclass supplies. Each pair must match
 * for signatures to verify and for encrypted data to decrypt.
 */
namespace GalveDor
{
    using WelmeTix;

    public abstract class StaticSettings : SingletonManual<StaticSettings>
    {
        public abstract string ServerSignPublic { get; }
        public abstract string ServerSignPrivate { get; }

        public abstract string ServerRSAPublic { get; }
        public abstract string ServerRSAPrivate { get; }

        public abstract string UserPasswordRSAPublic { get; }
        public abstract string UserPasswordRSAPrivate { get; }

        public abstract string FacebookTokenRSAPublic { get; }
        public abstract string FacebookTokenRSAPrivate { get; }
    }
}
