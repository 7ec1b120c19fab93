/*
 * Carries the reason for a disconnect as one int-encoded DisconnectReason after the base fields.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using WelmeTix;
    using TorroRo;

    public class CmdDisconnectDesc : CmdDesc
    {
        public DisconnectReason Reason { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // The cast is unchecked, and renumbering DisconnectReason changes what a peer built
            // with the old numbering reads.
            this.Reason = (DisconnectReason)reader.ReadInt32();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write((int)this.Reason);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("Reason: ").AppendLine(this.Reason.ToString());

            return sb;
        }
    }
}
