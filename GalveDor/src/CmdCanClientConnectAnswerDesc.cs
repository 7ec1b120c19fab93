/*
 * Carries the answer to whether a client may connect: a 64-bit token followed by a one-byte flag,
 * read back in the order written.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdCanClientConnectAnswerDesc : CmdDesc
    {
        public long AuthToken { get; set; }

        public bool CanConnect { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // ReadInt64 and then ReadBoolean consume 8 bytes and 1 byte, matching the two Write
            // calls below.
            this.AuthToken = reader.ReadInt64();
            this.CanConnect = reader.ReadBoolean();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.AuthToken);
            writer.Write(this.CanConnect);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("AuthToken = ").AppendLine(this.AuthToken.ToString());
            sb.Append("CanConnect = ").AppendLine(this.CanConnect.ToString());

            return sb;
        }
    }
}
