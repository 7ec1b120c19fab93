/*
 * Carries a login request of a user name and a password hash, written as two length-prefixed
 * strings after the base fields; the log shows the hash only as a mask.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdAuthAccountDesc : CmdDesc
    {
        public string UserName { get; set; }

        public string PassHash { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.UserName = reader.ReadString();
            this.PassHash = reader.ReadString();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            // BinaryWriter.Write(string) throws on null, so both properties must be set before
            // WriteTo.
            writer.Write(this.UserName);
            writer.Write(this.PassHash);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("UserName = ").AppendLine(this.UserName);
            // A null or empty hash prints blank; any other value prints three asterisks.
            sb.Append("PassHash = ").AppendLine(string.IsNullOrEmpty(this.PassHash) ? string.Empty : "***");

            return sb;
        }
    }
}
