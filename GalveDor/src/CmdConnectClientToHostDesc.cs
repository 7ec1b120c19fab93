/*
 * Carries a request to connect a client to a host: a four-byte player id and an eight-byte client
 * token after the base fields, read in the same order.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdConnectClientToHostDesc : CmdDesc
    {
        public int PlayerId { get; set; }

        public long ClientToken { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.PlayerId = reader.ReadInt32();
            this.ClientToken = reader.ReadInt64();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.PlayerId);
            writer.Write(this.ClientToken);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            // The log labels are PlayerIndex and AuthToken, not the property names, so search logs
            // under those labels.
            sb.Append("PlayerIndex = ").AppendLine(this.PlayerId.ToString());
            sb.Append("AuthToken = ").AppendLine(this.ClientToken.ToString());

            return sb;
        }
    }
}
