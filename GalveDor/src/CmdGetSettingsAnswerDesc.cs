/*
 * Carries database connection settings. The address goes as a plain string, while the user,
 * password and database name are each encrypted with the server settings keys and sent as a
 * length-prefixed byte block. ReadFrom decrypts them in the order WriteTo wrote them: address,
 * user, password, name.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdGetSettingsAnswerDesc : CmdDesc
    {
        public string DatabaseAddress { get; set; }

        public string DatabaseUser { get; set; }

        public string DatabasePassword { get; set; }

        public string DatabaseName { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.DatabaseAddress = reader.ReadString();

            // Each encrypted block needs its own length prefix, because the ciphertext size does
            // not follow from the text length.
            int size = reader.ReadInt32();
            byte[] user = reader.ReadBytes(size);
            this.DatabaseUser = ELNEROCrypter.DecryptServerSettings(user);

            size = reader.ReadInt32();
            byte[] pwd = reader.ReadBytes(size);
            this.DatabasePassword = ELNEROCrypter.DecryptServerSettings(pwd);

            size = reader.ReadInt32();
            byte[] db = reader.ReadBytes(size);
            this.DatabaseName = ELNEROCrypter.DecryptServerSettings(db);
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.DatabaseAddress);

            // Encryption uses ServerRSAPublic and decryption uses ServerRSAPrivate, so only a side
            // that is configured with the private key can read these fields.
            byte[] user = ELNEROCrypter.EncryptServerSettings(this.DatabaseUser);
            writer.Write(user.Length);
            writer.Write(user);

            byte[] pwd = ELNEROCrypter.EncryptServerSettings(this.DatabasePassword);
            writer.Write(pwd.Length);
            writer.Write(pwd);

            byte[] db = ELNEROCrypter.EncryptServerSettings(this.DatabaseName);
            writer.Write(db.Length);
            writer.Write(db);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("DatabaseAddress: ").AppendLine(this.DatabaseAddress);
            sb.Append("DatabaseUser: ").AppendLine(this.DatabaseUser);
            // Of the four fields, only the password is masked in the log.
            sb.Append("DatabasePassword: ").AppendLine(string.IsNullOrEmpty(this.DatabasePassword) ? string.Empty : "***");
            sb.Append("DatabaseName: ").AppendLine(this.DatabaseName);

            return sb;
        }
    }
}
