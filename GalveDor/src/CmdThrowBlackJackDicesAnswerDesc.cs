/*
 * Carries a dice throw result: the player index and two results as three four-byte ints, twelve
 * payload bytes, in the order index, first, second.
 */
namespace GalveDor
{
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdThrowBlackJackDicesAnswerDesc : CmdDesc
    {
        public int PlayerIndex { get; set; }

        public int FirstResult { get; set; }

        public int SecondResult { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // No range check is done on the results; whatever ints arrive are stored.
            this.PlayerIndex = reader.ReadInt32();
            this.FirstResult = reader.ReadInt32();
            this.SecondResult = reader.ReadInt32();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.PlayerIndex);
            writer.Write(this.FirstResult);
            writer.Write(this.SecondResult);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("PlayerIndex = ").AppendLine(this.PlayerIndex.ToString());
            sb.Append("FirstResult = ").AppendLine(this.FirstResult.ToString());
            sb.Append("SecondResult = ").AppendLine(this.SecondResult.ToString());

            return sb;
        }
    }
}
