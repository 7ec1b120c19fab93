/*
 * Carries a Facebook binding request. The id travels as a plain string, the token is encrypted
 * through ELNEROCrypter and sent as a length-prefixed byte block, and ForceSet follows as one
 * byte. The token round-trips only when writer and reader use matching Facebook keys from
 * StaticSettings.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdBindFacebookDesc : CmdDesc
    {
        public string FacebookId { get; set; }

        public string FacebookToken { get; set; }

        public bool ForceSet { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.FacebookId = reader.ReadString();

            // The byte count comes first because the encrypted size is not fixed by the token's
            // length.
            int length = reader.ReadInt32();
            byte[] encryptedToken = reader.ReadBytes(length);
            this.FacebookToken = ELNEROCrypter.DecryptFacebokToken(encryptedToken);

            this.ForceSet = reader.ReadBoolean();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.FacebookId);

            byte[] encryptedToken = ELNEROCrypter.EncryptFacebookToken(this.FacebookToken);
            writer.Write(encryptedToken.Length);
            writer.Write(encryptedToken);

            writer.Write(this.ForceSet);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("FacebookId = ").AppendLine(FacebookId);
            // The log records only whether a token exists, never its text.
            sb.Append("FacebookToken = ").AppendLine(string.IsNullOrEmpty(this.FacebookToken) ? string.Empty : "***");
            sb.Append("ForceSet = ").AppendLine(this.ForceSet.ToString());

            return sb;
        }
    }
}
