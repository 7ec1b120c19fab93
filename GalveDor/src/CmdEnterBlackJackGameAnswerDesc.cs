/*
 * Carries the reply to joining a blackjack game: a started flag, the player's index and a list of
 * partner strings. They are written in that order, with the list count placed before its entries.
 */
namespace GalveDor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdEnterBlackJackGameAnswerDesc : CmdDesc
    {
        public List<string> Partners { get; set; } = new List<string>();

        public bool IsStarted { get; set; }

        public int PlayerIndex { get; set; }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            this.IsStarted = reader.ReadBoolean();
            this.PlayerIndex = reader.ReadInt32();

            // The count follows the flag and the index, as in WriteTo, and each entry is a
            // length-prefixed string added to Partners.
            int length = reader.ReadInt32();
            for (int i = 0; i < length; i++)
            {
                this.Partners.Add(reader.ReadString());
            }
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.IsStarted);
            writer.Write(this.PlayerIndex);

            writer.Write(this.Partners.Count);
            foreach (string partner in this.Partners)
            {
                writer.Write(partner);
            }
        }

        /// <summary>
        /// Emptying Partners here keeps the next ReadFrom from adding to names left over from an
        /// earlier message.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            this.Partners.Clear();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("IsStarted = ").AppendLine(this.IsStarted.ToString());
            sb.Append("PlayerIndex = ").AppendLine(this.PlayerIndex.ToString());
            sb.Append("Partners.Count = ").AppendLine(this.Partners.Count.ToString());

            return sb;
        }
    }
}
