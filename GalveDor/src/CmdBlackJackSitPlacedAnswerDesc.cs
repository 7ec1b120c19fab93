/*
 * Carries one int, a blackjack player's seat index, written as four bytes after the base fields.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdBlackJackSitPlacedAnswerDesc : CmdDesc
    {
        /// <summary>
        /// No range check is done; any int read from the stream is kept as is.
        /// </summary>
        public int SitPlayerIndex { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.SitPlayerIndex = reader.ReadInt32();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.SitPlayerIndex);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("SitPlayerIndex = ").AppendLine(this.SitPlayerIndex.ToString());

            return sb;
        }
    }
}
