/*
 * Carries registration credentials: the user name as a plain string, and the password encrypted
 * with the user password keys and sent as a length-prefixed byte block.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdRegisterAccountAnswerDesc : CmdDesc
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.UserName = reader.ReadString();

            // The length comes first because the encrypted password has no fixed size.
            int length = reader.ReadInt32();
            byte[] encryptedPassword = reader.ReadBytes(length);
            this.Password = ELNEROCrypter.DecryptUserPassword(encryptedPassword);
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.UserName);

            // A null Password makes UTF-8 encoding throw after the user name is already in the
            // stream.
            byte[] encryptedPassword = ELNEROCrypter.EncryptUserPassword(this.Password);
            writer.Write(encryptedPassword.Length);
            writer.Write(encryptedPassword);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("UserName = ").AppendLine(this.UserName);
            sb.Append("Password = ").AppendLine(string.IsNullOrEmpty(this.Password) ? string.Empty : "***");

            return sb;
        }
    }
}
