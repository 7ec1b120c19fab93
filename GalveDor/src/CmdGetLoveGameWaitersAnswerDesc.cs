/*
 * Carries one int, the number of waiters for a love game, written as four bytes after the base
 * fields.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdGetLoveGameWaitersAnswerDesc : CmdDesc
    {
        /// <summary>
        /// Nothing bounds this value; a negative number read from the stream is kept.
        /// </summary>
        public int Count { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.Count = reader.ReadInt32();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.Count);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("Count = ").AppendLine(this.Count.ToString());

            return sb;
        }
    }
}
