/*
 * Carries the screen ids of a love game reply as an int count followed by that many ints, which
 * Reset clears between uses.
 */
namespace GalveDor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using TorroRo;

    public class CmdEnterLoveGameAnswerDesc : CmdDesc
    {
        /// <summary>
        /// The list starts with room for five entries; more still fit, because List grows as
        /// needed.
        /// </summary>
        public List<int> PlayingScreens { get; set; } = new List<int>(5);

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);

            // Screens are appended to the current contents, so an instance that was not reset
            // keeps its earlier entries ahead of the new ones.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int screen = reader.ReadInt32();
                this.PlayingScreens.Add(screen);
            }
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);

            writer.Write(this.PlayingScreens.Count);
            foreach (int screen in this.PlayingScreens)
            {
                writer.Write(screen);
            }
        }

        public override void Reset()
        {
            base.Reset();

            this.PlayingScreens.Clear();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            base.ToString(sb);

            sb.Append("PlayingScreens count = ").AppendLine(this.PlayingScreens.Count.ToString());

            return sb;
        }
    }
}
