/*
 * Carries a dice throw request whose only payload is one byte telling whether the turn is skipped.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdThrowBlackJackDicesDesc : CmdDesc
    {
        public bool IsSkip { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // A single byte follows the base fields, matching the one Write call below.
            this.IsSkip = reader.ReadBoolean();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.IsSkip);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("IsSkip = ").AppendLine(this.IsSkip.ToString());

            return sb;
        }
    }
}
